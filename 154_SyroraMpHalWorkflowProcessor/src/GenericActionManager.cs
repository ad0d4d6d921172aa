/*
 * Exposes named actions for a session and port. It builds an action catalog from the provider's
 * definitions and wraps it in a request builder. Requests are run by turning each one into an
 * action activity, passing them all to the workflow processor in one call, and mapping each result
 * back to a response. Every public entry first rejects a null or empty sessionId or port.
 * Invocation failures other than task cancellation are logged and rethrown unchanged.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.WorkflowProcessor;

/// <summary>
/// The action manager for the <see cref="IWorkflowProcessor"/>.
/// </summary>
/// <seealso cref="Syrora.MpHal.WorkflowProcessor.IGenericActionManager" />
/// <remarks>
/// The <see cref="GenericActionManager"/> will create the <see cref="ActionCatalog"/>
/// and the <see cref="ActionRequestBuilder"/> classes.
/// </remarks>
internal class GenericActionManager : IGenericActionManager
{
    private readonly IWorkflowProcessor workflowProcessor;
    private readonly IActionDefinitionProvider actionDefinitionProvider;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="GenericActionManager"/> class.
    /// </summary>
    /// <param name="workflowProcessor">The workflow processor.</param>
    /// <param name="actionDefinitionProvider">The action definition provider.</param>
    /// <param name="logger">The logger used for logging.</param>
    public GenericActionManager(IWorkflowProcessor workflowProcessor, IActionDefinitionProvider actionDefinitionProvider, ILogger<GenericActionManager> logger)
    {
        this.workflowProcessor = workflowProcessor;
        this.actionDefinitionProvider = actionDefinitionProvider;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public IActionRequestBuilder CreateActionRequestBuilder(string sessionId, string port)
    {
        VerifyConnectionParameters(sessionId, port);

        // The catalog is rebuilt from the provider on every call; nothing is cached between
        // builders.
        var catalog = GetActionCatalog(sessionId, port);
        return new ActionRequestBuilder(catalog);
    }

    /// <inheritdoc/>
    public ActionCatalog GetActionCatalog(string sessionId, string port)
    {
        VerifyConnectionParameters(sessionId, port);

        // The definitions array is consumed in provider order, and CreateCatalog keeps that order.
        var actionDefinitions = actionDefinitionProvider.GetActionDefinitions(sessionId, port);
        var catalog = CreateCatalog(actionDefinitions);

        return catalog;
    }

    /// <inheritdoc/>
    public async Task<ActionResponse[]> InvokeActionsAsync(string sessionId, string port, ActionRequest[] actionRequests)
    {
        VerifyConnectionParameters(sessionId, port);

        ArgumentNullException.ThrowIfNull(actionRequests, nameof(actionRequests));

        try
        {
            // ToArray creates every activity before execution, so a malformed request fails before
            // any activity runs.
            var activites = actionRequests.Select(CreateActivity).ToArray();
            var results = await workflowProcessor.ExecuteActivitiesAsync(sessionId, port, activites).ConfigureAwait(false);
            // A result that is not an ActionActivityResult makes CreateResponse throw, and the
            // catch below logs that error too.
            return results.Select(CreateResponse).ToArray();
        }
        catch (Exception e) when (e is not TaskCanceledException)
        {
            logger?.Error($"InvokeActionsAsync failed for sessionId: {sessionId} and port: {port})", e);
            throw;
        }
    }

    /// <summary>
    /// Only null or empty strings are rejected here, so a whitespace-only value passes through to
    /// the provider or processor.
    /// </summary>
    private static void VerifyConnectionParameters(string sessionId, string port)
    {
        if (string.IsNullOrEmpty(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrEmpty(port))
        {
            throw new ArgumentNullException(nameof(port));
        }
    }

    private static ActionCatalog CreateCatalog(ActionActivityDefinition[] actionDefinitions)
    {
        // One ActionInfo per definition, carrying its name, input and output.
        var actions = actionDefinitions.Select(ad => new ActionInfo(ad.Name, ad.Input, ad.Output)).ToList();
        var catalog = new ActionCatalog(actions);
        return catalog;
    }

    private static ActionActivity CreateActivity(ActionRequest request)
    {
        var activity = new ActionActivity
        {
            Name = request.ActionName
        };

        // Inputs are added in request order to the activity's Input collection; a null Inputs
        // makes the foreach throw.
        foreach (var input in request.Inputs)
        {
            activity.Input.Add(input);
        }

        return activity;
    }

    private static ActionResponse CreateResponse(ActivityResult activityResult)
    {
        if (activityResult is ActionActivityResult actionActivityResult)
        {
            // The output is copied into a new dictionary keyed like the original, so a duplicate
            // key would throw.
            return new ActionResponse(
                actionActivityResult.Name,
                actionActivityResult.Output.ToDictionary(r => r.Key, r => r.Value));

        }
        // For a null result the conditional access yields an empty type name in the message.
        throw new ArgumentException($"The activity result is not an {nameof(ActionActivityResult)}. Actual type [{activityResult?.GetType().Name}]");
    }
}
