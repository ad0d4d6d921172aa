/*
 * Thin front over BrandingRestrictions for brand package queries. Each method opens an optional
 * performance sensor and delegates to BrandingRestrictions. An empty result becomes null instead
 * of an empty array.
 */
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.HipcModel
{
    [Export(typeof(IQueryBrandPackage), IsSingleton = true)]
    public class QueryBrandPackage : IQueryBrandPackage
    {
        private readonly ILoggerFactory? loggerFactory;
        private readonly BrandingRestrictions brandingRestrictions;

        [ImportingConstructor]
        public QueryBrandPackage(BrandingRestrictions brandingRestrictions, [Instance(IsOptional = true)] ILoggerFactory? loggerFactory)
        {
            this.brandingRestrictions = brandingRestrictions;
            this.loggerFactory = loggerFactory;
        }

        public RestrictedHardwarePlatform[]? GetBrandingRestrictedHardwarePlatforms(string internalInstrumentModel)
        {
            using var performance = loggerFactory?.CreatePerformanceSensor(nameof(IQueryBrandPackage), $"{nameof(GetBrandingRestrictedHardwarePlatforms)}(internalInstrumentModel)");
            var restricted = brandingRestrictions.GetBrandingRestrictedPlatforms(internalInstrumentModel);
            // Null, not an empty array, signals that the model has no branding-restricted
            // platforms, so callers must test for null.
            return restricted.Any() ? restricted.ToArray() : null;
        }

        public Style[]? GetStyles(string hardwarePlatform, string audiologicalStyle)
        {
            using var performance = loggerFactory?.CreatePerformanceSensor(nameof(IQueryBrandPackage), $"{nameof(GetBrandingRestrictedHardwarePlatforms)}(hardwarePlatform,audiologicalStyle)");
            var allowedStyles = brandingRestrictions.GetStyles(hardwarePlatform, audiologicalStyle);
            // Likewise, no allowed styles for the platform and audiological style comes back as
            // null.
            return allowedStyles.Any() ? allowedStyles.ToArray() : null;
        }
    }
}
