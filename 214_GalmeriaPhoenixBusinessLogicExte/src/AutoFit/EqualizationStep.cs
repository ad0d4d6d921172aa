/*
 * Starts a REM test activity for equalization and blocks until that activity is signalled as done.
 * Perform clears the context's MeasurementAutoResetEvent and builds a RemActivityConfiguration.
 * The configuration uses the configured sides, the measurement type, the highest input level and
 * the measurement method stored in the session. Perform then starts the activity on the REM system
 * manager and holds on the event. Nothing in this step calls Continue, so Perform returns only
 * when another holder of the same context signals it.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class EqualizationStep : IMeasurementStep
    {
        private readonly string                           fittingSessionId;
        private readonly string                           remSessionId;
        private readonly RemMeasurementConfiguration      config;
        private readonly IMeasurementContext              measurementContext;
        private readonly Lazy<IRemSystemManager>          remSystemManager;
        private readonly Lazy<ISessionStorage>            sessionStorage;
        private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;

        public EqualizationStep(
            Lazy<IRemSystemManager>                remSystemManager,
            Lazy<IRemDeviceStateDataAccessor>      remDeviceStateDataAccessor,
            Lazy<ISessionStorage>                  sessionStorage,
            IMeasurementContext                    measurementContext,
            RemMeasurementConfiguration            config,
            string                                 fittingSessionId,
            string                                 remSessionId)
        {
            this.remSystemManager = remSystemManager;
            this.sessionStorage   = sessionStorage;
            this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
            this.measurementContext = measurementContext;
            this.config           = config;
            this.fittingSessionId = fittingSessionId;
            this.remSessionId     = remSessionId;
        }

        public void Perform()
        {
            // The event is reset before the activity starts, so a signal left from an earlier step
            // cannot release the Hold below at once.
            measurementContext.MeasurementAutoResetEvent.Reset();
            // The loudest configured level drives the activity: for levels 55, 65 and 80, the
            // value 80 is used.
            var inputLevel = config.InputLevels.Max(x => x);
            var measurementCurveIndex = AutoFitConverter.ConvertToMeasurementCurveIndex(inputLevel);

            var measurementConfig = new RemActivityConfiguration()
            {
                ActivitySide          = config.Side,
                ActivityType          = RemActivityType.Test,
                Duration              = AutoFitConverter.ToMeasurementDuration(config.MeasurementType),
                SignalType            = SignalType.OnAid,
                InputLevel            = inputLevel,
                MeasurementCurveIndex = measurementCurveIndex,
                MeasurementEnvironment = AutoFitConverter.ToMeasurementEnvironment(this.GetMeasurementMethod())
            };

            remSystemManager.Value.StartRemActivity(
                              remSessionId,
                              measurementConfig);

            measurementContext.MeasurementAutoResetEvent.Hold();
        }

        /// <summary>
        /// Reads the session in read mode, outside the action queue, each time Perform builds its
        /// configuration.
        /// </summary>
        private MeasurementMethod GetMeasurementMethod()
        {
            var sessionData                = sessionStorage.Value.GetSessionForRead(fittingSessionId);
            var measurementMethod = remDeviceStateDataAccessor.Value.GetMeasurementMethod(sessionData);

            return measurementMethod;
        }
    }
}
