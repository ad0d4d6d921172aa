/*
 * Runs tube calibration on an IMC2 service and keeps the running flag, activity type and
 * start/stop context in ValueWrapper objects supplied by the caller. Start sets that state,
 * attaches the caller's progress and end handlers, and gives a detaching delegate to the timeout
 * and error callbacks around the service call. Stop only acts while a tube calibration is running.
 * Subscribe must set a callback first, or Start and Stop return without doing anything.
 */
using System;
using System.Collections.Generic;
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

/// <summary>
/// Namespace IMC2 calibration service for REM.
/// </summary>
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    /// <summary>
    /// IMC2 calibration service.
    /// </summary>
    internal class IMC2CalibrationRemService
    {
        private readonly IIMC2Service imc2Service;
        private readonly IRemProgressDataConverter remProgressDataConverter;
        /// <summary>
        /// Shared guard against overlapping activities: Start sets it, but Stop clears it only on a
        /// repeated call made after the context is already Stop.
        /// </summary>
        private readonly ValueWrapper<bool> isActivityRunning;
        private readonly ValueWrapper<RemActivityType> currentActivity;
        private readonly ValueWrapper<IMC2ActivityContext> activityContext;
        private readonly Action<IEnumerable<Phoenix.StrictSide>, Action> activityTimeOutHandling;
        private readonly Action<IEnumerable<Phoenix.StrictSide>, IMC2RetParam, Action> activityErrorHandling;
        private readonly EventHandler<IMC2DataReadyEventArgs> imc2ServiceOnProgressing;
        private readonly EventHandler<IMC2DataReadyEventArgs> imc2ServiceOnActivityEnded;
        private readonly Func<CountdownTimer> countdownTimerProvider;
        private IRemServiceCallback? remSystemCallback;

        public IMC2CalibrationRemService(IIMC2Service service,
            IRemProgressDataConverter remProgressDataConverter,
            ValueWrapper<bool> isActivityRunning,
            ValueWrapper<RemActivityType> currentActivity,
            ValueWrapper<IMC2ActivityContext> activityContext,
            Action<IEnumerable<Phoenix.StrictSide>, Action> activityTimeOutHandling,
            Action<IEnumerable<Phoenix.StrictSide>, IMC2RetParam, Action> activityErrorHandling,
            Func<CountdownTimer> countdownTimerProvider,
            EventHandler<IMC2DataReadyEventArgs> imc2ServiceOnProgressing,
            EventHandler<IMC2DataReadyEventArgs> imc2ServiceOnActivityEnded)
        {
            this.imc2Service = service;
            this.remProgressDataConverter = remProgressDataConverter;
            this.isActivityRunning = isActivityRunning;
            this.currentActivity = currentActivity;
            this.activityContext = activityContext;
            this.activityTimeOutHandling = activityTimeOutHandling;
            this.activityErrorHandling = activityErrorHandling;
            this.countdownTimerProvider = countdownTimerProvider;
            this.imc2ServiceOnProgressing = imc2ServiceOnProgressing;
            this.imc2ServiceOnActivityEnded = imc2ServiceOnActivityEnded;
        }

        public void StartTubeCalibration(IEnumerable<Phoenix.StrictSide> side)
        {
            // Any running activity blocks the start, not only a tube calibration, and the call is
            // then dropped silently.
            if (this.remSystemCallback == null || this.isActivityRunning.Value)
            {
                return;
            }

            this.isActivityRunning.Value = true;
            this.currentActivity.Value = RemActivityType.TubeCalibration;
            this.activityContext.Value = IMC2ActivityContext.Start;

            // The handlers are attached before the service call, so events raised as soon as the
            // calibration starts still reach them.
            this.imc2Service.Progressing += this.imc2ServiceOnProgressing;
            this.imc2Service.TubeCalibrationEnded += this.imc2ServiceOnActivityEnded;

            // Detaches exactly the two handlers attached above; the timeout and error callbacks
            // receive it so either can undo the subscription.
            Action releaseHandlers = () =>
            {
                this.imc2Service.Progressing -= this.imc2ServiceOnProgressing;
                this.imc2Service.TubeCalibrationEnded -= this.imc2ServiceOnActivityEnded;
            };

            this.activityTimeOutHandling(side, releaseHandlers);

            // The side collection is converted to the service's own side type before the request.
            var straightSide = HimsaConverter.ToTSide(side);
            var result = this.imc2Service.StartTubeCalibration(straightSide);

            // The service's return value goes to error handling together with the side and the
            // detaching delegate.
            this.activityErrorHandling(side, result, releaseHandlers);
        }

        public void StopTubeCalibration(IEnumerable<Phoenix.StrictSide> side)
        {
            if (remSystemCallback == null || !this.isActivityRunning.Value ||
                this.currentActivity.Value != RemActivityType.TubeCalibration)
            {
                return;
            }

            // A second stop in the Stop context only clears the running flag and does not call the
            // service again.
            if (this.activityContext.Value == IMC2ActivityContext.Stop)
            {
                this.isActivityRunning.Value = false;
                return;
            }

            // The timer from the provider is stopped before the timeout handling is given a fresh
            // detaching delegate for the stop phase.
            this.countdownTimerProvider().Stop();
            this.activityContext.Value = IMC2ActivityContext.Stop;
            this.activityTimeOutHandling(side, () =>
            {
                this.imc2Service.Progressing -= this.imc2ServiceOnProgressing;
                this.imc2Service.TubeCalibrationEnded -= this.imc2ServiceOnActivityEnded;
            });
            // Buffered progress data is cleared before the stop request is sent to the service.
            this.remProgressDataConverter.ClearProgressData();
            this.imc2Service.StopTubeCalibration();
        }

        public void Subscribe(IRemServiceCallback? callbacks)
        {
            // Null is accepted and makes later Start and Stop calls return early.
            this.remSystemCallback = callbacks;
        }

        public void Unsubscribe()
        {
            // Only the ended handler is detached here; the progress handler stays attached.
            this.imc2Service.TubeCalibrationEnded -= this.imc2ServiceOnActivityEnded;
        }
    }
}
