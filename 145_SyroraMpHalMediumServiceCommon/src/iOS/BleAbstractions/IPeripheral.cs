/*
 * A remote BLE peripheral with its identifier, state, name and discovered services. Discovery,
 * reads, writes, notification changes and signal strength requests are void calls. Their outcome
 * arrives only through the events or through the Services and State properties. Writes take a
 * CharacteristicWriteType, and GetMaximumWriteValueLength gives the largest value allowed for that
 * type.
 */
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Enums;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;
using ErrorEventArgs = Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers.ErrorEventArgs;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions;
public interface IPeripheral
{
    string Identifier { get; }
    PeripheralState State { get; }
    IEnumerable<ICBService> Services { get; }
    string Name { get; }

    event EventHandler<ServiceEventArgs> DiscoveredCharacteristic;
    event EventHandler<ErrorEventArgs> DiscoveredService;
    event EventHandler<CharacteristicEventArgs> UpdatedNotificationState;
    event EventHandler<CharacteristicEventArgs> UpdatedCharacterteristicValue;
    event EventHandler<ErrorEventArgs> WroteCharacteristicValue;
    event EventHandler<RssiEventArgs> RssiUpdated;

    void WriteValue(byte[] value, ICBCharacterteristic characterteristic, CharacteristicWriteType characteristicWriteType);
    void ReadValue(ICBCharacterteristic characterteristic);
    void SetNotifyValue(bool doNotify, ICBCharacterteristic characteristic);
    void DiscoverServices(IEnumerable<string> serviceIdentifications);
    void DiscoverCharacteristics(string[]? characteristics, ICBService service);
    int GetMaximumWriteValueLength(CharacteristicWriteType characteristicWriteType);
    void GetRssi();
}
