/*
 * Publishes the five session event types that are whitelisted, each paired with version 1.0.0.0.
 * An export attribute makes the class discoverable as the IListKnownGodzillaEvents implementation.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

using Composition;
// using Galmeria.Phoenix.BusinessLogic.EvtenoDataProviderInterface;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
// using Galmeria.Phoenix.BusinessLogic.AutoFitEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.ClientEngineInterface;
using Galmeria.Phoenix.BusinessLogic.Office;
// using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.PersonalizationEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.SessionStorageInterface;
// using Galmeria.Phoenix.ValueTypes;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

/// <summary>
/// Registering under the interface type lets consumers import IListKnownGodzillaEvents without
/// knowing this class.
/// </summary>
[Export(typeof(IListKnownGodzillaEvents))]
public class GodzillaEventListProvider : IListKnownGodzillaEvents
{
    /// <summary>
    /// Yields lazily in a fixed order, so every enumeration builds new tuples and new Version
    /// objects.
    /// </summary>
    public IEnumerable<(string, Version)> GetWhitelistedEvents()
    {
        yield return (GetEventName<SessionEndedClientDataEvent>(), GetMin());
        yield return (GetEventName<SessionEndedHcpPreferencesAndOfficeSessionEvent>(), GetMin());
        yield return (GetEventName<SessionEndedHISystemConfigurationAndInstrumentSelectionEvent>(), GetMin());
        yield return (GetEventName<SessionEndedMemorySessionsEvent>(), GetMin()); 
        yield return (GetEventName<SessionSavingRequestEvent>(), GetMin());

        // Every entry shares this one version; an event that needs another version needs its own
        // value here.
        static Version GetMin() => new(1, 0, 0, 0);
        // typeof(T).ToString() gives the namespace-qualified name, so renaming or moving an event
        // class changes its whitelisted string.
        static string GetEventName<T>() => typeof(T).ToString();
    }
}
