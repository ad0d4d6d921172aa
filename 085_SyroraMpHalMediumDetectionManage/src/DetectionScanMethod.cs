/*
 * Scan modes for medium detection. Full, Quick and NormalScan are aliases that share the values of
 * FullScan, QuickScan and Normal.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumDetectionManager;

[DataContract]
public enum DetectionScanMethod
{
    [EnumMember]
    FullScan = 0,
    [EnumMember]
    OnlyOneOfEachDevice = 1,
    [EnumMember]
    QuickScan = 2,
    Normal = 3,
    Wireless = 4,
    Wired = 5,
    MfD = 6,
    Full = FullScan,
    Quick = QuickScan,
    NormalScan = Normal,
    Medium = 7
}
