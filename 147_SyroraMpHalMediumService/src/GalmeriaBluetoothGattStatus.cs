/*
 * Adds two status codes with values above any one-byte value.
 */
namespace Syrora.MpHal.MediumService
{
    public enum GalmeriaBluetoothGattStatus
    {
        GalmeriaNone = 0xFFF0,
        AndroidDisconnectWithoutGattStatusError = 0xFFF1
    }
}
