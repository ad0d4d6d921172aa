/*
 * Picks one Uri from a set of localized link candidates, matching either language and region or
 * language alone.
 */
using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.LocalizedLinks;

public interface ILinkSelector
{
    Uri GetLanguageAndRegionLocalizedLink(IEnumerable<LocalizedLink> localizedUrlResources);
    Uri GetLanguageLocalizedLink(IEnumerable<LocalizedLink> localizedUrlResources);
}
