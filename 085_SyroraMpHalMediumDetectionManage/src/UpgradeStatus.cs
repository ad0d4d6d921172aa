/*
 * Firmware upgrade states. Started, Completed and Failed are implicitly 0, 1 and 2, and the later
 * states are numbered explicitly from 3 to 5.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumDetectionManager;

[DataContract]
public enum UpgradeStatus
{
    [EnumMember]
    Started,
    [EnumMember]
    Completed,
    [EnumMember]
    Failed,
    FirmwareIsUpToDate = 3,
    DownloadingFirmware = 4,
    UpgradePerformed = 5
}
