/*
 * An attached device with its firmware version, serial number and label lines.
 * ShouldUpdateFirmwareTo checks an update file, and DoUpdateFirmwareAsync applies it, reporting a
 * percentage and status codes.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IEnumeratedDeviceWrapper
{
    Version FirmwareVersionNumber { get; }
    string SerialNumber { get; }
    string[] ElectronicLabel { get; }

    bool ShouldUpdateFirmwareTo(string updateFile);
    Task DoUpdateFirmwareAsync(string updateFile, UpdateUpgradeStatusCallbackWrapper updateUpgradeStatus);
}
