/*
 * Builds an IBluetoothLeDevice for iOS from a peripheral, the controller, a fitting service
 * factory and a crypto provider.
 */
using Syrora.MpHal.MediumService.Common.Bluetooth;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.iOS;

public interface IBluetoothLEIOSDeviceFactory
{
    IBluetoothLeDevice Create(IPeripheral device, BluetoothLEController bluetoothLeController, 
        IFittingServiceFactory fittingServiceFactory, ICrypto cryptoProvider);
}
