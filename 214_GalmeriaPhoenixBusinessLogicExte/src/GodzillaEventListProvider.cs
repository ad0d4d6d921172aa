/*
 * Supplies a fixed list of usage-logging event type names, each paired with a version number,
 * through the IListKnownGodzillaEvents interface. The class is exported for composition, so
 * consumers receive it from the container instead of building it themselves. The list is produced
 * lazily by an iterator each time it is enumerated.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager
{
    [Export(new[] { typeof(IListKnownGodzillaEvents) })]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        // Each enumeration starts again at the first entry and creates new Version objects. Names
        // are plain strings rather than typeof references, so the compiler never checks them
        // against any type.
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return ("Galmeria.Phoenix.UsageLogging.AutoFitClosedEvent", new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.UsageLogging.AutoFitDataCollectedEvent", new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.BusinessLogic.AutoFitManager.UsageLogging.AutoFitMeasurementEvent",
                new Version(1, 0, 0, 0));
            // This entry alone carries version 1.1; every other entry is 1.0.
            yield return ("Galmeria.Phoenix.BusinessLogic.AutoFitManager.UsageLogging.RemModuleConnectedEvent",
                new Version(1, 1, 0, 0));
            yield return ("Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging.RemModuleLaunchedEvent",
                new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.UsageLogging.TargetDataSentToRemEvent", new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.UsageLogging.VerifitClosedEvent", new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.BusinessLogic.ClfsManager.VerifitConnectedEvent", new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.UsageLogging.VerifitDataCollectedEvent", new Version(1, 0, 0, 0));
            yield return ("Galmeria.Phoenix.BusinessLogic.ClfsManager.VerifitMeasurementEvent", new Version(1, 0, 0, 0));
        }
    }
}
