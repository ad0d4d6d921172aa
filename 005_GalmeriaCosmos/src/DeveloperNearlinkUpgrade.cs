/*
 * Holds two data carriers for an upgrade. UpgradeData names the destination address, the file, the
 * mono flag and the firmware version, and UpgradeStatus reports per-side progress, completion,
 * errors, a message and the serial number.
 */
using System;

namespace Galmeria.Cosmos
{
    public class UpgradeData
    {
        public BdAddr DestAddr { get; set; }
        public string FilePath { get; set; }
        public bool IsMono { get; set; }
        public string FwVersion { get; set; }
    }

    public class UpgradeStatus
    {
        public Side SideStatus { get; set; }
        public bool Complete { get; set; }
        public int Progress { get; set; }
        public bool ErrorOccured { get; set; }
        public string Message { get; set; }
        public UInt32 SerialNumber { get; set; }
        public byte Target { get; set; }
    }
}
