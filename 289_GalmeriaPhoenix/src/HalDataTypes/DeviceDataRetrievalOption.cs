using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HalDataTypes;

/// <summary>
/// Enumeration that describes the options that can be used 
/// when retrieving device data.
/// </summary>
[DataContract]
public enum DeviceDataRetrievalOption
{
    /// <summary> 
    /// Use All to retrieve all device settings.
    /// </summary>
    [EnumMember]
    All,

    /// <summary> 
    /// Use EndUserOnly for EndUser settings to retrieve all EndUser settings.
    /// </summary>
    [EnumMember]
    EndUserSettingsOnly,
    None,
    // Options the hardware-abstraction facade maps to the HAL.
    Cached = 3, FromDevice = 4,
    ForceFromHi = FromDevice,
    ForceFromCache = Cached
}
