/*
 * Picks one URI from a set of locale-tagged links, using the localizer's current locale and, as a
 * last resort, a configured default key. Each lookup walks the collection from the strictest match
 * to the loosest and returns the first link that matches. Both sides are lowered with the
 * invariant culture before comparing, so case is ignored. When nothing matches, a
 * KeyNotFoundException is thrown instead of returning null.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.LocalizedLinks;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Lib.Networking.ExternalLinks;

public sealed class LinkSelector : ILinkSelector
{
    private readonly ILocalizer _localizer;
    private readonly IAppConfiguration _appConfiguration;

    public LinkSelector(ILocalizer localizer, IAppConfiguration appConfiguration)
    {
        _localizer = localizer;
        _appConfiguration = appConfiguration;
    }

    /// <summary>
    /// Four passes run in order: full locale with region, exact language-only locale, any link
    /// whose locale starts with the language, then the configured default key. For example, with
    /// locale codes de_AT and de and links en and de_DE, the first two passes fail and the third
    /// returns de_DE. The sequence is enumerated once per pass, so a lazily built sequence is
    /// re-evaluated each time.
    /// </summary>
    public Uri GetLanguageAndRegionLocalizedLink(IEnumerable<LocalizedLink> localizedUrlResources)
    {
        if (!localizedUrlResources.Any())
        {
            throw new ArgumentException("The collection of links is empty", nameof(localizedUrlResources));
        }

        LocalizedLink? localizedLink =
            localizedUrlResources.FirstOrDefault(x => IsExactLocaleMatch(x, _localizer.LocaleLanguageCode.UnderscoreSeparated));
        if (localizedLink != null)
        {
            return localizedLink.ResourceUri;
        }

        localizedLink = localizedUrlResources.FirstOrDefault(x => IsExactLocaleMatch(x, _localizer.LocaleLanguageCode.NoRegion));
        if (localizedLink != null)
        {
            return localizedLink.ResourceUri;
        }

        localizedLink = localizedUrlResources.FirstOrDefault(x => CompareNoRegionLanguage(x, _localizer.LocaleLanguageCode.NoRegion));
        if (localizedLink != null)
        {
            return localizedLink.ResourceUri;
        }

        localizedLink = localizedUrlResources.FirstOrDefault(x => IsExactLocaleMatch(x, _appConfiguration.AppCapabilityDefaultLinkKey));
        if (localizedLink != null)
        {
            return localizedLink.ResourceUri;
        }

        throw new KeyNotFoundException("An suitable link not found");
    }

    /// <summary>
    /// Only an exact language-only match is accepted here; there is no prefix or default-key
    /// fallback.
    /// </summary>
    public Uri GetLanguageLocalizedLink(IEnumerable<LocalizedLink> localizedUrlResources)
    {
        if (localizedUrlResources == null || !localizedUrlResources.Any())
        {
            throw new ArgumentException("The collection of links is empty", nameof(localizedUrlResources));
        }

        LocalizedLink? localizedLink = localizedUrlResources.FirstOrDefault(x => IsExactLocaleMatch(x, _localizer.LocaleLanguageCode.NoRegion));
        if (localizedLink != null)
        {
            return localizedLink.ResourceUri;
        }

        throw new KeyNotFoundException("An suitable link not found");
    }

    private static bool IsExactLocaleMatch(LocalizedLink localizedLink, string locale)
    {
        return localizedLink.Locale.ToLowerInvariant().Equals(locale.ToLowerInvariant());
    }

    private static bool CompareNoRegionLanguage(LocalizedLink localizedLink, string noRegionLanguage)
    {
        return localizedLink.Locale.ToLowerInvariant().StartsWith(noRegionLanguage.ToLowerInvariant());
    }
}
