/*
 * Publishes, through the composition export, the list of event type names and versions allowed to
 * go to Godzilla. Each entry pairs a full type name with version 1.0.0, which matches the
 * EventVersion returned by the three event classes shown.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return (typeof(CoreDumpFlowEndedWithExceptionEvent).FullName, new Version(1, 0, 0));
            yield return (typeof(CoreDumpFlowEndedWithExceptionOnTheCloudSideEvent).FullName, new Version(1, 0, 0));
            yield return (typeof(CoreDumpFlowEndedWithoutExceptionEvent).FullName, new Version(1, 0, 0));
            // This entry uses a literal full name instead of typeof, so renaming or moving that
            // type will not update it.
            yield return ("Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents.CoreDumpFlowStartedEvent", new Version(1, 0, 0));
        }
    }
}
