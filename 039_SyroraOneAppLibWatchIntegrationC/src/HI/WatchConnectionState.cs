/*
 * Connection states that WatchSessionStatus holds separately for the left and right side.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

public enum WatchConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Charging,
	FullyCharged,
	FwUpdateUnfinished,
	BluetoothOff
}
