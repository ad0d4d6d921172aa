/*
 * Lists the usage-logging event types as pairs of full type name and version, produced lazily
 * through yield. A pair stays matched to its class only while the string equals the class's
 * namespace plus name and the version equals its EventVersion, which is 1.0 for both event classes
 * shown. Moving or renaming a class breaks the match.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging
{
    // can only use standard types here!!!
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return ("Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging.NoahAudiogramDataChangedEvent", new Version(1, 0));
            yield return ("Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging.NoahClientDataChangedEvent", new Version(1, 0));
            yield return ("Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging.TrimmersChangedEvent", new Version(1, 0));
        }
    }
}
