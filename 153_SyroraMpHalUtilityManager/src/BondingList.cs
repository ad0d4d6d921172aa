/*
 * Data contract carrying bonding indices, device types and addresses, each packed into one string.
 */
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.UtilityManager;

[DataContract]
[KnownType(typeof(ReadOnlyDictionary<string, double>))]
[KnownType(typeof(ReadOnlyDictionary<string, int>))]
[KnownType(typeof(ReadOnlyDictionary<string, string>))]
public class BondingList
{
    /// <summary>
    /// The string format of each list is not defined here, so parsing rests with callers.
    /// </summary>
    [DataMember]
    public string BondingIndexList { get; set; }
    [DataMember]
    public string DeviceTypeList { get; set; }
    [DataMember]
    public string AddressList { get; set; }
}
