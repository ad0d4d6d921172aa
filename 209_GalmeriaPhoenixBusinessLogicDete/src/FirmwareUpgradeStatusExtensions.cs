using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    /// <summary>
    /// Reads the firmware upgrade state an instrument reports at detection.
    /// </summary>
    internal static class FirmwareUpgradeStatusExtensions
    {
        /// <summary>
        /// True when the instrument reports an update that is still active.
        /// </summary>
        public static bool IsInstrumentInFirmwareUpdateProcess(this FirmwareUpgradeStatus status)
        {
            return status != null && status.ActiveUpdate;
        }
    }
}
