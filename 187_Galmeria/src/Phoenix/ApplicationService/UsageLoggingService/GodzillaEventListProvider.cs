/*
 * Exported as IListKnownGodzillaEvents; lazily yields the full type names of two events, each
 * paired with the version under which it is whitelisted.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    [Export(typeof(IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : IListKnownGodzillaEvents
    {
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return (typeof(ExceptionOccuredEvent).FullName!, new Version(2, 0, 0, 0));
            yield return (typeof(SuspiciousApplicationBehaviourEvent).FullName!, new Version(1, 0, 0, 0));
        }
    }
}
