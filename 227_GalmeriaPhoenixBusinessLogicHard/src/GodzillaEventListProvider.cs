using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

[Export(typeof(IListKnownGodzillaEvents))]
public class GodzillaEventListProvider : IListKnownGodzillaEvents
{
    public IEnumerable<(string, Version)> GetWhitelistedEvents()
    {
        // The pairs are produced lazily, so each enumeration creates new Version objects.
        yield return ("Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging.UploadCountersEvent",
            new Version(1, 0, 0, 0));
        yield return ("Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging.UploadSettingsEvent",
            new Version(1, 0, 0, 0));
    }
}
