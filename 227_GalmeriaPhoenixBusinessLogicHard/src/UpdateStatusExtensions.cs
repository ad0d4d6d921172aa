using Syrora.MpHal.DeviceUpdateManager;

using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class UpdateStatusExtensions
    {
        /// <summary>
        /// Idle becomes NotStarted and Finished becomes Completed; other hardware states such as
        /// any running state return null.
        /// </summary>
        internal static global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdateStatus? ToPhoenixType(
            this Syrora.MpHal.DeviceUpdateManager.UpdateStatus updateStatus)
        {
            switch (updateStatus)
            {
                case Syrora.MpHal.DeviceUpdateManager.UpdateStatus.Idle:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdateStatus.NotStarted;

                case Syrora.MpHal.DeviceUpdateManager.UpdateStatus.Aborted:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdateStatus.Aborted;

                case Syrora.MpHal.DeviceUpdateManager.UpdateStatus.Finished:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdateStatus.Completed;

                default:
                    return null;
            }
        }
    }
}
