/*
 * Looks up branding-restricted hardware platforms for a model, and styles for a platform and
 * audiological style.
 */
namespace Syrora.MpConfig
{
    public interface IQueryBrandPackage
    {
        RestrictedHardwarePlatform[] GetBrandingRestrictedHardwarePlatforms(string internalInstrumentModel);

        Style[] GetStyles(string hardwarePlatform, string audiologicalStyle);
    }
}
