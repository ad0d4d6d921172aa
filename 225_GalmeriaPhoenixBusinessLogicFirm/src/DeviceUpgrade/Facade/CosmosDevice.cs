/*
 * Immutable description of a device reported by the device facade: every value is set once in the
 * constructor and exposed through get-only properties. StreamingDeviceFactory copies these values
 * into a StreamingDevice, and ToString gives a culture-independent summary for log lines.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
	internal sealed class CosmosDevice
	{
		public string Id { get; }
		public int SerialNumber { get; }
		public Version FirmwareVersion { get; }
		public CosmosDeviceType DeviceType { get; }
		public int Oem { get; }
		public string DeviceInformation { get; }
		public bool IsInSafeMode { get; }

		public CosmosDevice(string id, int serialNumber, Version firmwareVersion, CosmosDeviceType deviceType, int oem, string deviceInformation, bool isInSafeMode)
		{
			this.Id = id;
			this.SerialNumber = serialNumber;
			this.FirmwareVersion = firmwareVersion;
			this.DeviceType = deviceType;
			this.Oem = oem;
			this.DeviceInformation = deviceInformation;
			this.IsInSafeMode = isInSafeMode;
		}

		public override string ToString()
		{
			// FormattableString.Invariant keeps number and version formatting the same under any
			// culture. Oem, DeviceInformation and IsInSafeMode are left out.
			return FormattableString.Invariant($"Id: {Id} DeviceType: {DeviceType} Serial number: {SerialNumber} Firmware version {FirmwareVersion}");
		}
	}
}
