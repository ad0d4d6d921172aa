/*
 * Category for DDU package queries; SpoNo, set to zero, is its only value.
 */
namespace Syrora.MpConfig
{
    public enum PackageCategory
    {
        SpoNo = 0,
    }
}
