/*
 * Routes device callbacks to an inner callback implementation, putting most of them on the action
 * queue and forwarding the rest directly. It is exported as the singleton IDeviceCallback, and the
 * constructor receives the implementation registered under the instance name "DeviceCallback".
 * Measurement, calibration, connection, configuration, mute and sound-field callbacks are wrapped
 * in a lambda and given to QueuePriorityAction, with a context built from the session id and a
 * label naming the method. Measurement start, equalization, device error, probe guide and network
 * address test callbacks call the inner implementation straight away on the caller's thread.
 */
using System;
using System.Net;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Because this type is exported as IDeviceCallback while importing another IDeviceCallback,
    /// the inner one must be told apart by the "DeviceCallback" instance name.
    /// </summary>
    [Export(new[] { typeof(IDeviceCallback) }, IsSingleton = true)]
    internal class DeviceCallbackSynchronizationWrapper : IDeviceCallback
    {
        // Receives every queued callback; the wrapper itself neither runs nor waits for the queued
        // lambdas.
        private readonly IActionQueue actionQueue;
        // Performs the real handling; this wrapper only decides whether each call goes through the
        // queue or straight through.
        private readonly IDeviceCallback deviceCallbackImplementation;

        // Both dependencies are stored without null checks, so a missing import only fails when a
        // callback is first invoked.
        [ImportingConstructor]
        public DeviceCallbackSynchronizationWrapper(IActionQueue actionQueue, [Instance("DeviceCallback")] IDeviceCallback deviceCallbackImplementation)
        {
            this.actionQueue = actionQueue;
            this.deviceCallbackImplementation = deviceCallbackImplementation;
        }

        // The lambda captures clfsSessionId and the results array reference, so the inner handler
        // sees the array as it is when the queue runs the action, not a snapshot.
        public void AudiometricDataCalculated(string clfsSessionId, MeasurementOutput[] results)
        {
            // The label string repeats the method name by hand, so renaming the method does not
            // update it.
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.AudiometricDataCalculated(clfsSessionId, results), 
                "AudiometricDataCalculated");
        }

        public void DeviceConfigurationChanged(string clfsSessionId)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.DeviceConfigurationChanged(clfsSessionId),
                "DeviceConfigurationChanged");
        }

        public void DeviceUncalibrated(string clfsSessionId, MeasurementMode mode, StrictSide[] uncalibratedSides)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.DeviceUncalibrated(clfsSessionId, mode, uncalibratedSides),
                "DeviceUncalibrated");
        }

        public void ConnectionChanged(string clfsSessionId, ConnectionState connectionState)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.ConnectionChanged(clfsSessionId, connectionState),
                "ConnectionChanged");
        }

        public void DeviceConfigurationRequired(string clfsSessionId)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.DeviceConfigurationRequired(clfsSessionId),
                "DeviceConfigurationRequired");
        }

        public void LiveProgressCurvesChanged(string clfsSessionId, MeasurementBase[] progress)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.LiveProgressCurvesChanged(clfsSessionId, progress),
                "LiveProgressCurvesChanged");
        }

        public void MeasurementStopped(string clfsSessionId)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.MeasurementStopped(clfsSessionId),
                "MeasurementStopped");
        }

        // The callback Action is passed through untouched; whether and when it is invoked is up to
        // the inner implementation once the queued action runs.
        public void MuteInstrument(string clfsSessionId, StrictSide side, Action callback)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.MuteInstrument(clfsSessionId, side, callback),
                "MuteInstrument");
        }

        public void ProgressChanged(string clfsSessionId, int progress)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.ProgressChanged(clfsSessionId, progress),
                "ProgressChanged");
        }

        public void TargetsCalculated(string clfsSessionId, MeasurementOutput[] results)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.TargetsCalculated(clfsSessionId, results),
                "TargetsCalculated");
        }

        // Like MuteInstrument, this is queued and only forwards callback, so the caller cannot
        // assume the instrument is unmuted when this returns.
        public void UnmuteInstrument(string clfsSessionId, StrictSide side, Action callback)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.UnmuteInstrument(clfsSessionId, side, callback),
                "UnmuteInstrument");
        }

        // All four arguments are captured by the lambda; the two arrays and objects are shared by
        // reference with the caller until the queued action runs.
        public void MeasurementFinished(string clfsSessionId, MeasurementComposition measurementComposition, MeasurementOutput[] measurements, DeviceSetup deviceSetup)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.MeasurementFinished(clfsSessionId, measurementComposition, measurements, deviceSetup),
                "MeasurementFinished");
        }

        public void BinauralSoundFieldAssistRequired(string clfsSessionId)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.BinauralSoundFieldAssistRequired(clfsSessionId),
                "BinauralSoundFieldAssistRequired");
        }

        public void BinauralSoundFieldAssistPerformed(string clfsSessionId)
        {
            this.actionQueue.QueuePriorityAction(
                this.Context(clfsSessionId),
                () => this.deviceCallbackImplementation.BinauralSoundFieldAssistPerformed(clfsSessionId),
                "BinauralSoundFieldAssistPerformed");
        }

        // From here on, callbacks skip the queue and run synchronously, so exceptions from the
        // inner implementation reach the caller directly. No ordering is kept relative to
        // callbacks queued earlier.
        public void MeasurementStarted(string clfsSessionId)
        {
            this.deviceCallbackImplementation.MeasurementStarted(clfsSessionId);
        }

        public void EqualizeFinished(string clfsSessionId)
        {
            this.deviceCallbackImplementation.EqualizeFinished(clfsSessionId);
        }

        public void EqualizeStarted(string clfsSessionId)
        {
            this.deviceCallbackImplementation.EqualizeStarted(clfsSessionId);
        }

        // The error is forwarded immediately rather than queued, so it may be handled before
        // earlier queued callbacks for the same session.
        public void DeviceErrorOccurred(string clfsSessionId, ExecutionResult executionResult)
        {
            this.deviceCallbackImplementation.DeviceErrorOccurred(clfsSessionId, executionResult);
        }

        public void ProbeGuideOpened(string clfsSessionId)
        {
            this.deviceCallbackImplementation.ProbeGuideOpened(clfsSessionId);
        }

        public void ProbeGuideClosed(string clfsSessionId)
        {
            this.deviceCallbackImplementation.ProbeGuideClosed(clfsSessionId);
        }

        public void StopProbeGuideMeasurementStatusChanged(string clfsSessionId, bool waitingForOperationFinish)
        {
            this.deviceCallbackImplementation.StopProbeGuideMeasurementStatusChanged(clfsSessionId, waitingForOperationFinish);
        }

        // Sideable<bool> is passed on as received; the wrapper does not inspect either side.
        public void ProbeGuideMeasurementStatusChanged(string clfsSessionId, Sideable<bool> isMeasuring)
        {
            this.deviceCallbackImplementation.ProbeGuideMeasurementStatusChanged(clfsSessionId, isMeasuring);
        }
        // The network test callbacks carry no session id, so there is no context to build and they
        // are forwarded directly.
        public void NetworkAddressTestCompleted(UriHostNameType inputAddrType, string inputAddr)
        {
            this.deviceCallbackImplementation.NetworkAddressTestCompleted(inputAddrType, inputAddr);
        }
        public void NetworkAddressTestDeviceFound(UriHostNameType inputAddrType, string inputAddr, IPHostEntry resultHostEntry)
        {
            this.deviceCallbackImplementation.NetworkAddressTestDeviceFound(inputAddrType, inputAddr, resultHostEntry);
        }

        // Converts the CLFS session id into the fitting session id the queue uses as context. It
        // is called once per queued callback, when the callback arrives rather than when the
        // action runs.
        private string Context(string clfsSessionId)
        {
            return SessionIdConverter.GetFittingSessionId(clfsSessionId);
        }

    }
}
