using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistantManager;

[Export(typeof(IListKnownGodzillaEvents))]
public class GodzillaEventListProvider : IListKnownGodzillaEvents
{
    /// <summary>
    /// This is an iterator, so each enumeration produces the pairs again with new Version objects.
    /// </summary>
    public IEnumerable<(string, Version)> GetWhitelistedEvents()
    {
        yield return (
            "Galmeria.Phoenix.BusinessLogic.FineTuningAssistant.FineTuningAssistantManagerSolutionMatrixActionsEvent",
            new Version(1, 0, 0, 0));
        yield return (
            "Galmeria.Phoenix.BusinessLogic.FineTuningAssistant.FineTuningAssistantManagerSolutionStringActionsEvent",
            new Version(1, 0, 0, 0));
    }
}
