namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.MediumDetection;

internal static class UpgradeStatusExtensions
{
    /// <summary>
    /// The medium's Started comes with the upgrade's progress (0 to 100). Statuses outside the mapped
    /// ones yield null, so a caller cannot tell an unknown status from a missing one.
    /// </summary>
    internal static UpgradeStatus? ToPhoenixType(this global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus upgradeStatus)
    {
        return upgradeStatus switch
                   {
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.FirmwareIsUpToDate => UpgradeStatus.FirmwareIsUpToDate,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.DownloadingFirmware => UpgradeStatus.DownloadingFirmware,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.UpgradePerformed => UpgradeStatus.UpgradePerformed,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.Started => UpgradeStatus.Progress,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.Completed => UpgradeStatus.Completed,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.Failed => UpgradeStatus.Failed,
                       _ => null
                   };
    }
}
