/*
 * Single synchronous command to switch Bluetooth on, with no result reported.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;

public interface ITurnOnBluetoothService
{
    void TurnBluetoothOn();
}
