/*
 * Holds one 16-bit Bluetooth company identifier constant, typed as ushort.
 */
namespace Syrora.MpHal.MediumService
{
    public static class GalmeriaDevice
    {
        public const ushort GalmeriaCompanyIdentifier = 0x0107;
    }
}
