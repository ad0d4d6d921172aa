/*
 * Data for a discovered device: the device and its RSSI, plus manufacturer data bytes and service
 * UUIDs, both wrapped in Alternative.
 */
using System.Collections.Generic;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
	public interface IDeviceDiscoveredEventArgs
	{
		IBleDevice Device { get; }
		int Rssi { get; }
		Alternative<byte[]> GalmeriaManufacturerData { get; }
		Alternative<IReadOnlyList<string>> ListOfServicesUuids { get; }
	}
}
