/*
 * Removes a BLE device from its owner, identified by its address string.
 */
namespace Syrora.MpHal.MediumService.Android
{
    internal interface IBleDeviceOwner
    {
        void RemoveBleDevice(string address);
    }
}
