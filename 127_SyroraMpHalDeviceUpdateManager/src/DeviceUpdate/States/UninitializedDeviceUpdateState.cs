using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate.States
{
    /// <summary>
    /// Represents the state of the device update session when it is in an uninitialized state.
    /// </summary>
    internal class UninitializedDeviceUpdateState : DeviceUpdateStateBase
    {
        /// <summary>
        /// This is the only constructor that starts a chain without an existing state, so it is
        /// used to create the first state of a session.
        /// </summary>
        public UninitializedDeviceUpdateState(string mediumSessionId, string port, IChipService chipService)
        : base(mediumSessionId, port, chipService)
        {
        }

        public UninitializedDeviceUpdateState(IDeviceUpdateState state)
        : base(state)
        {
        }

        public override DeviceUpdateStateName UpdateStateName => DeviceUpdateStateName.Uninitialized;
    }
}
