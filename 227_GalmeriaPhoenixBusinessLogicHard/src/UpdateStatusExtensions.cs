using Syrora.MpHal.DeviceUpdateManager;

using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class UpdateStatusExtensions
    {
        /// <summary>
        /// Idle becomes NotStarted, Finished becomes Completed, Started and Failed keep their names; other hardware
        /// states return null.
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

                // The image write's start (InProgress) and failure (127 WriteImageManagerImplementation): the Phoenix states of the same name.
                case Syrora.MpHal.DeviceUpdateManager.UpdateStatus.Started:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdateStatus.Started;

                case Syrora.MpHal.DeviceUpdateManager.UpdateStatus.Failed:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.UpdateStatus.Failed;

                default:
                    return null;
            }
        }
    }
}
