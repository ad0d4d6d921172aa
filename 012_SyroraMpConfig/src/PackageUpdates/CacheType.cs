/*
 * Enumeration with two cache kinds, Installed and Download.
 */
namespace Syrora.MpConfig.PackageUpdates
{
    internal enum CacheType
    {
        Installed,
        Download
    }
}
