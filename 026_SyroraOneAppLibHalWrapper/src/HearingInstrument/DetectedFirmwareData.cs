/*
 * Immutable IFirmwareData value that can be built from JSON, copied whole from any IFirmwareData,
 * or copied with a replacement firmware revision string. All three paths end in the eight-argument
 * constructor. A new property must be added there and passed through both other entry points, or
 * those copies will drop it.
 */
using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

public sealed class DetectedFirmwareData : IFirmwareData
{
    /// <summary>
    /// System.Text.Json binds each parameter to the property of the same name, ignoring case, so
    /// renaming a parameter away from its property breaks deserialization.
    /// </summary>
    [JsonConstructor]
    public DetectedFirmwareData(
        Version primaryAppVersion,
        Version maintenanceAppVersion,
        Version hdGenerationVersion,
        bool batteryLow,
        Guid? updateToken,
        string softwareRevisionString,
        string updateStatus,
        string firmwareRevisionString)
    {
        PrimaryAppVersion = primaryAppVersion;
        MaintenanceAppVersion = maintenanceAppVersion;
        HdGenerationVersion = hdGenerationVersion;
        BatteryLow = batteryLow;
        UpdateToken = updateToken;
        SoftwareRevisionString = softwareRevisionString;
        UpdateStatus = updateStatus;    
        FirmwareRevisionString = firmwareRevisionString;
    }
    
    /// <summary>
    /// Copies every field except FirmwareRevisionString, which takes the given value.
    /// HiDataSupplier passes the string it read from the device here, and that string may be null.
    /// </summary>
    public DetectedFirmwareData(IFirmwareData firmwareData, string firmwareRevisionString) : this(
        firmwareData.PrimaryAppVersion,
        firmwareData.MaintenanceAppVersion,
        firmwareData.HdGenerationVersion,
        firmwareData.BatteryLow,
        firmwareData.UpdateToken,
        firmwareData.SoftwareRevisionString,
        firmwareData.UpdateStatus,
        firmwareRevisionString)
    { }

    public Version PrimaryAppVersion { get; }

    public Version MaintenanceAppVersion { get; }

    public Version HdGenerationVersion { get; }
    
    public bool BatteryLow { get; }
    
    public Guid? UpdateToken { get; }
    
    public string SoftwareRevisionString { get; }

    public string UpdateStatus { get; }

    public string FirmwareRevisionString { get; }
    
    /// <summary>
    /// Full copy, FirmwareRevisionString included, that turns any IFirmwareData implementation into
    /// this concrete type.
    /// </summary>
    public static DetectedFirmwareData FromInterface(IFirmwareData firmwareData)
    {
        return new DetectedFirmwareData(
            firmwareData.PrimaryAppVersion,
            firmwareData.MaintenanceAppVersion,
            firmwareData.HdGenerationVersion,
            firmwareData.BatteryLow,
            firmwareData.UpdateToken,
            firmwareData.SoftwareRevisionString,
            firmwareData.UpdateStatus,
            firmwareData.FirmwareRevisionString);
    }
}
