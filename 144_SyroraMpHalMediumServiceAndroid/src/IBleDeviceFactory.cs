/*
 * Builds BLE device wrappers either from an Android BluetoothDevice or from an address string,
 * each with the given logger provider.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Android
{
	internal interface IBleDeviceFactory
	{
		IBleDevice Create(ILoggerProvider loggerProvider, global::Android.Bluetooth.BluetoothDevice device);
		IBleDevice Create(ILoggerProvider loggerProvider, string address);
	}
}
