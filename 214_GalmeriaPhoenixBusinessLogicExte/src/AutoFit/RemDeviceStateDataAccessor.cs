/*
 * Reads and writes AutoFit device settings. Most of them live in the session's
 * AutoFitManagerState, obtained through GetTemporarySession. The REM connection flag is instead
 * written into the REM connection session data, where the base class's IsConnectedToRem reads it.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [Export(typeof(IRemDeviceStateDataAccessor), IsSingleton = true)]
    internal class RemDeviceStateDataAccessor : CommonDataAccessor, IRemDeviceStateDataAccessor
    {
        [ImportingConstructor]
        public RemDeviceStateDataAccessor(
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            [Instance(IsOptional = true)] ILogging<RemDeviceStateDataAccessor> logging = null)
            : base(remConnectionStorage, mediumConnectionStorage, logging)
        {
        }

        public void SetRemModuleConfiguration(SessionData sessionData, RemModuleConfiguration remModuleConfiguration)
        {
            // The state object is changed in place and not stored again; if TemporaryData is null,
            // a new unregistered object receives the value.
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            autoFitManagerState.RemModuleConfiguration = remModuleConfiguration;
        }

        public RemModuleConfiguration GetRemModuleConfiguration(SessionData sessionData)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            return autoFitManagerState.RemModuleConfiguration;
        }

        public void SetIsConnectedToRem(string fittingSessionId, bool isConnectedToRem)
        {
            // Throws InvalidOperationException from the base helper when the fitting session has
            // no REM session to write to.
            this.SetSessionDataInRemSession(fittingSessionId, session => session.IsConnectedToRem = isConnectedToRem);
        }

        public void SetRemProcedure(SessionData sessionData, RemProcedure remProcedure)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            autoFitManagerState.RemProcedure = remProcedure;
        }

        public void SetMesurementMethod(SessionData sessionData, MeasurementMethod measurementMethod)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            // Read back by GetMeasurementMethod from the same state field.
            autoFitManagerState.MeasurementMethod = measurementMethod;
        }

        public MeasurementMethod GetMeasurementMethod(SessionData sessionData)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            return autoFitManagerState.MeasurementMethod;
        }

        /// <summary>
        /// May return null: the per-side overload of the setter checks for that before assigning.
        /// </summary>
        public Sideable<bool> GetTargetShouldBeCalculated(SessionData sessionData)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            return autoFitManagerState.TargetShouldBeCalculated;
        }

        /// <summary>
        /// Sets both sides at once, whereas the overload below changes one side and keeps the
        /// other.
        /// </summary>
        public void SetTargetShouldBeCalculated(SessionData sessionData, Sideable<bool> value)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            autoFitManagerState.TargetShouldBeCalculated = value;
        }

        /// <summary>
        /// Creates the Sideable when none exists so Assign has a target; the side that is not
        /// assigned keeps its current value.
        /// </summary>
        public void SetTargetShouldBeCalculated(SessionData sessionData, StrictSide side, bool value)
        {
            AutoFitManagerState autoFitManagerState = GetTemporarySession<AutoFitManagerState>(sessionData);
            if (autoFitManagerState.TargetShouldBeCalculated == null)
            {
                autoFitManagerState.TargetShouldBeCalculated = new Sideable<bool>();
            }
            autoFitManagerState.TargetShouldBeCalculated.Assign(side, value);
        }
    }
}
