/*
 * Exposes the device manager interface to the rest of the program by passing every call to a
 * separately composed implementation through an action queue, never calling it directly. Each call
 * goes to the queue as a lambda together with a context key and the method's name. The session id
 * is the key for every call except the network test. Calls that return nothing use QueueAction and
 * hand nothing back. Calls that return data use QueueFunction and read the value from its Result.
 * All session state lives in the implementation, not here.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using BusinessLogic.ActionQueue;
    using Phoenix.Composition;

    /// <summary>
    /// Registered as the singleton for IClfsDeviceManager. The constructor asks for the instance
    /// named ClfsDeviceManagerImplementation, which implements the same interface, so the wrapper
    /// and the real work are two separate registrations.
    /// </summary>
    [Export(typeof(IClfsDeviceManager), IsSingleton = true)]
    internal class ClfsDeviceManagerWrapper : IClfsDeviceManager
    {
        private readonly IActionQueue actionQueue;
        /// <summary>
        /// Every queued lambda calls this implementation; the wrapper keeps no other state.
        /// </summary>
        private readonly IClfsDeviceManager clfsDeviceManagerImplementation;

        [ImportingConstructor]
        public ClfsDeviceManagerWrapper(IActionQueue actionQueue, [Instance("ClfsDeviceManagerImplementation")] IClfsDeviceManager clfsDeviceManagerImplementation)
        {
            this.actionQueue = actionQueue;
            this.clfsDeviceManagerImplementation = clfsDeviceManagerImplementation;
        }

        #region Testing

        public void TestNetworkAddressForDevice(string hostnameOrAddress)
        {
            // This call takes no session id, so it is queued under the fixed context string
            // instead of one. Any other call using that same string shares its key.
            this.actionQueue.QueueAction("Clfs_dummy_context", () => this.clfsDeviceManagerImplementation.TestNetworkAddressForDevice(hostnameOrAddress), nameof(this.TestNetworkAddressForDevice));
        }

        #endregion

        public void OpenSession(string clfsSessionId)
        {
            // The lambda captures clfsSessionId, so the implementation sees the same id that keys
            // the queue entry. The method's name goes to the queue as the third argument.
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.OpenSession(clfsSessionId), nameof(this.OpenSession));
        }

        public void Connect(string clfsSessionId, LaunchConfiguration launchConfig)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.Connect(clfsSessionId, launchConfig), nameof(this.Connect));
        }

        public void Disconnect(string clfsSessionId)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.Disconnect(clfsSessionId), nameof(this.Disconnect));
        }

        public void CloseSession(string clfsSessionId)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.CloseSession(clfsSessionId), nameof(this.CloseSession));
        }

        public Rationale[] GetMeasurementRationales(string clfsSessionId)
        {
            // The implementation's return value comes back to the caller through QueueFunction's
            // Result, and the array is passed on unchanged.
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetMeasurementRationales(clfsSessionId), nameof(this.GetMeasurementRationales)).Result;
        }

        public MeasurementStimulus[] GetMeasurementStimuli(string clfsSessionId)
        {
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetMeasurementStimuli(clfsSessionId), nameof(this.GetMeasurementStimuli)).Result;
        }

        public void StartMeasurement(string clfsSessionId, MeasurementComposition measurementComposition)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.StartMeasurement(clfsSessionId, measurementComposition), nameof(this.StartMeasurement));
        }

        public bool IsMeasuring(string clfsSessionId, StrictSide side)
        {
            // Same pattern as the other queries, only split into a local before Result is read.
            // The side is captured so the implementation answers for that side alone.
            var action = this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.IsMeasuring(clfsSessionId, side), nameof(this.IsMeasuring));

            return action.Result;
        }

        public void StopMeasurement(string clfsSessionId)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.StopMeasurement(clfsSessionId), nameof(this.StopMeasurement));
        }

        public Level[] GetMeasurementLevels(string clfsSessionId, MeasurementMode mode, StimulusId stimulusId)
        {
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetMeasurementLevels(clfsSessionId, mode, stimulusId), nameof(this.GetMeasurementLevels)).Result;
        }

        public MeasurementMode GetMeasurementMode(string clfsSessionId)
        {
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetMeasurementMode(clfsSessionId), nameof(this.GetMeasurementMode)).Result;
        }

        public MeasurementOutput[] GetMeasurementOutputs(string clfsSessionId)
        {
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetMeasurementOutputs(clfsSessionId), nameof(this.GetMeasurementOutputs)).Result;
        }

        public bool CanStopMeasurement(string clfsSessionId)
        {
            var action = this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.CanStopMeasurement(clfsSessionId), nameof(this.CanStopMeasurement));
            return action.Result;
        }

        public bool CanStartMeasurement(string clfsSessionId)
        {
            var action = this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.CanStartMeasurement(clfsSessionId), nameof(this.CanStartMeasurement));
            return action.Result;
        }

        public void Retry(string clfsSessionId)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.Retry(clfsSessionId), nameof(this.Retry));
        }

        public Device GetDeviceInfo(string clfsSessionId)
        {
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetDeviceInfo(clfsSessionId), nameof(this.GetDeviceInfo)).Result;
        }

        public RECD GetMeasuredRecd(string clfsSessionId, StrictSide side)
        {
            return this.actionQueue.QueueFunction(clfsSessionId, () => this.clfsDeviceManagerImplementation.GetMeasuredRecd(clfsSessionId, side), nameof(this.GetMeasuredRecd)).Result;
        }

        public void SetDeviceConfiguration(string clfsSessionId, DeviceConfiguration deviceSetup)
        {
            this.actionQueue.QueueAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.SetDeviceConfiguration(clfsSessionId, deviceSetup), nameof(this.SetDeviceConfiguration));
        }

        public void SkipBinauralSoundFieldAssist(string clfsSessionId)
        {
            // This is the only forwarded call that uses QueuePriorityAction instead of
            // QueueAction; it is still keyed by the session id.
            this.actionQueue.QueuePriorityAction(clfsSessionId, () => this.clfsDeviceManagerImplementation.SkipBinauralSoundFieldAssist(clfsSessionId), nameof(this.SkipBinauralSoundFieldAssist));
        }
    }
}
