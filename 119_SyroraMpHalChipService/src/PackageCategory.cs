/*
 * Numbering starts at 2: SpokenNotifications is 2, Nda 3.
 */
namespace Syrora.MpHal.ChipService
{
    public enum PackageCategory
    {
        SpokenNotifications = 2,
        Nda,
    }
}
