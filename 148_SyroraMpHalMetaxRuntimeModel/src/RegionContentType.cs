/*
 * Tells region content apart as build (0) or runtime (1).
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    internal enum RegionContentType
    {
        Build = 0,
        Runtime = 1
    }
}
