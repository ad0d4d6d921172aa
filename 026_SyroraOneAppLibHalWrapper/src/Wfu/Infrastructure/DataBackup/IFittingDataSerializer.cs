using System;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;

/// <summary>
/// Deserialize(Serialize(x)) must return equivalent DeviceData so that fitting-data backups can be
/// restored.
/// </summary>
internal interface IFittingDataSerializer
{
    /// <summary>
    /// Serializes DeviceData into string
    /// </summary>
    /// <param name="deviceData">DeviceData to serialize</param>
    /// <returns>String representation of the DeviceData</returns>
    public string Serialize(DeviceData deviceData);

    /// <summary>
    /// Deserializes DeviceData from string
    /// </summary>
    /// <param name="serializedDeviceData">String to deserialize back to DeviceData</param>
    /// <returns>DeviceData that was represented by the string</returns>
    public DeviceData Deserialize(string serializedDeviceData);
}
