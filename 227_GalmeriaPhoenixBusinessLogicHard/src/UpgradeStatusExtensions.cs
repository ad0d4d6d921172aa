namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.MediumDetection;

internal static class UpgradeStatusExtensions
{
    /// <summary>
    /// Statuses outside the three mapped ones yield null, so a caller cannot tell an unknown status
    /// from a missing one.
    /// </summary>
    internal static UpgradeStatus? ToPhoenixType(this global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus upgradeStatus)
    {
        return upgradeStatus switch
                   {
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.FirmwareIsUpToDate => UpgradeStatus.FirmwareIsUpToDate,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.DownloadingFirmware => UpgradeStatus.DownloadingFirmware,
                       global::Syrora.MpHal.MediumDetectionManager.UpgradeStatus.UpgradePerformed => UpgradeStatus.UpgradePerformed,
                       _ => null
                   };
    }
}
