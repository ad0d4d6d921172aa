/*
 * Either Cofittable or the kind of mismatch found: model, version or hardware configuration.
 */
namespace Syrora.MpConfig
{
    public enum CofittabilityResult
    {
        Cofittable,
        IncompatibleModel,
        IncompatibleVersion,
        IncompatibleHardwareConfiguration
    }
}
