/*
 * Supplies the usage-logging system with the event names it knows, each paired with a version. The
 * list is an iterator, so it is rebuilt on every enumeration.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.FittingSoftware
{
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            // The two names match the event types that PcsBackgroundChecker tracks.
            yield return ("Galmeria.Phoenix.Application.Bootstrapper.PcsPackageInstallationEvent", new Version(2, 0, 0));
            yield return ("Galmeria.Phoenix.Application.Bootstrapper.PcsConfigurationQueryFailedEvent", new Version(1, 0, 0));
        }
    }
}
