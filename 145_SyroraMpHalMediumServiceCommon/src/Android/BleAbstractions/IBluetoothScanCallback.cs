/*
 * Scan results as events: DeviceDiscovered with discovery data, and DetectionFailed with a
 * BluetoothScanFailure.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.Detection;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothScanCallback
	{
		event EventHandler<IDeviceDiscoveredEventArgs> DeviceDiscovered;
		event EventHandler<IDetectionFailedEventArgs> DetectionFailed;
	}
}
