/*
 * Device connection states. Connecting is 0, so it is the default value.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public enum ConnectionStatus
	{
		Connecting = 0,
		Connected = 1,
		ConnectionError = 2,
		Disconnecting = 3,
		Disconnected = 4,
		ConnectionTimeout = 5,
		BluetoothDisabled = 6
	}
}
