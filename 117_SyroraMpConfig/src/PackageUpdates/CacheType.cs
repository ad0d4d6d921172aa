/*
 * Names two cache kinds, installed and download, fixed at 0 and 1.
 */
namespace Syrora.MpConfig.PackageUpdates;

internal enum CacheType
{
    Installed = 0,
    Download = 1,
}
