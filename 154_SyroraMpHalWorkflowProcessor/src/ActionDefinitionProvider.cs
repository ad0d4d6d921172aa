/*
 * Lists the actions available for the instrument detected on a session's port, turning each one
 * into an ActionActivityDefinition that holds its name plus input and output maps from parameter
 * name to parameter type. The collection comes from the shared factory cache, so listing does not
 * parse any workflow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.WorkflowProcessor;

internal class ActionDefinitionProvider : IActionDefinitionProvider
{
    private readonly IChipService chipService;
    private readonly IActionCollectionFactory actionCollectionFactory;

    public ActionDefinitionProvider(IChipService chipService, IActionCollectionFactory actionCollectionFactory)
    {
        this.chipService = chipService;
        this.actionCollectionFactory = actionCollectionFactory ?? throw new ArgumentNullException(nameof(actionCollectionFactory));
    }

    public ActionActivityDefinition[] GetActionDefinitions(string sessionId, string port)
    {
        // Whitespace-only session or port values are rejected with ArgumentNullException, as they
        // are in the invokers.
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }

        SessionData sessionData = this.chipService.GetSessionData(sessionId);
        // A port with no detected instrument throws KeyNotFoundException.
        IReadOnlyDictionary<string, object> hiidProperties = sessionData.DetectedInstruments[port].HiidData.Properties;
        IActionCollection actionCollection = this.actionCollectionFactory.GetOrCreate(hiidProperties);

        return actionCollection.Actions.Select(CreateActivityDefinition).ToArray();
    }

    private static ActionActivityDefinition CreateActivityDefinition(ActionDefinition actionDefinition)
    {
        // ToDictionary throws ArgumentException if two parameters share a name; for example, two
        // inputs both named "Gain" fail the whole listing.
        var definition = new ActionActivityDefinition()
        {
            Name = actionDefinition.Name,
            Input = actionDefinition.InputDefinition.ParameterDefinitions.ToDictionary(p1 => p1.Name, p2 => p2.ParameterType),
            Output = actionDefinition.OutputDefinition.ParameterDefinitions.ToDictionary(p1 => p1.Name, p2 => p2.ParameterType),
        };

        return definition;
    }
}
