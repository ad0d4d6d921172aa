/*
 * Defines which hearing instrument sides are bonded. The tracker exposes that nullable state, an
 * observable of connection changes and a system streaming support flag.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;

public enum BondedHearingInstruments
{
    None,
    Left,
    Right,
    Both
}

public interface IHearingInstrumentsStateTracker
{
    BondedHearingInstruments? PairingState { get; }
    IObservable<bool> HearingInstrumentsConnectedObservable { get; }
    bool IsHiStreamingSupportedBySystem { get; }
}
