/*
 * Exported as the IListKnownGodzillaEvents implementation. It yields one whitelist entry:
 * ApplicationPerformanceEvent's full type name with version 1.1.0, which matches that event's
 * EventVersion.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface
{
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return (typeof(ApplicationPerformanceEvent).FullName, new Version(1, 1, 0));
        }
    }
}
