using Syrora.MpHal.DeviceUpdateManager;

using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class DeviceUpdateStatusExtensions
    {
        /// <summary>
        /// Maps firmware update statuses one to one by name, and the update session's steps to the
        /// step that ended: ready for update is the begun session, update finished the applied
        /// update, terminating update the ended session, an illegal state a failed operation; any
        /// status not listed returns null rather than throwing.
        /// </summary>
        internal static global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus? ToPhoenixType(
            this Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus deviceUpdateStatus)
        {
            switch (deviceUpdateStatus)
            {
                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.Unknown:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.Unknown;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.Ok:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.Ok;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.UpdateInProgress:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.UpdateInProgress;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.PrimaryUpdateChecksumInvalid:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus
                       .PrimaryUpdateChecksumInvalid;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.MaintenanceUpdateChecksumInvalid:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus
                       .MaintenanceUpdateChecksumInvalid;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.ReadyForUpdate:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.BeginSucceeded;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.UpdateFinished:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.ApplyUpdateSucceeded;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.TerminatingUpdate:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.EndSucceeded;

                case Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus.IllegalState:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceUpdate.DeviceUpdateStatus.Failed;

                default:
                    return null;
            }
        }
    }
}
