/*
 * Data contract holding saved bonding data, with flags recording read success, support and whether
 * data exists.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.UtilityManager;

[DataContract]
public class BondingPreservationInformation
{
    [DataMember]
    public bool ReadStatusOk { get; set; }

    [DataMember]
    public bool IsSupported { get; set; }

    [DataMember]
    public bool HasData { get; set; }

    /// <summary>
    /// The version tag travels with Data.
    /// </summary>
    [DataMember]
    public int FormatVersion { get; set; }

    [DataMember]
    public string Data { get; set; }
}
