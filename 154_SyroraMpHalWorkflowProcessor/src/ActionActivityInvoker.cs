/*
 * Runs a named action for the instrument on a port in two ways. InvokeActionAsync picks a hardware
 * model, gets that model's cached action collection, checks the input, runs the action's workflow
 * through a UdaWorkflowExecutor and then checks the output. InvokeActivityAsync does not run a
 * workflow itself: it wraps the activity into an ActionChipCommand and hands it to the chip
 * service, adding logging and exception wrapping. HasActivity answers whether the model on the
 * port defines the action with a workflow. All three depend on the action collection factory,
 * which caches one collection per hardware model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.WorkflowProcessor.Uda;
using Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;

namespace Syrora.MpHal.WorkflowProcessor;

internal class ActionActivityInvoker : ActivityInvokerBase<ActionActivity, ActionActivityResult>, IActionProvider
{
    /// <summary>
    /// Builds a fresh context for every InvokeActionAsync call, bound to the controller provider,
    /// port and action name.
    /// </summary>
    private readonly IUdaConnectionContextFactory contextFactory;
    private readonly IChipService chipService;
    private readonly IActionCollectionFactory actionCollectionFactory;
    private readonly IUdaHelperProvider udaHelperProvider;
    private readonly ILogger? logger;
    private readonly ILoggerProvider? loggerProvider;

    public ActionActivityInvoker(
        IUdaConnectionContextFactory contextFactory,
        IChipService chipService,
        IActionCollectionFactory actionCollectionFactory,
        IUdaHelperProvider udaHelperProvider,
        ILoggerProvider? loggerProvider)
    {
        this.contextFactory = contextFactory ?? throw new ArgumentNullException(nameof(contextFactory));
        this.chipService = chipService;
        this.actionCollectionFactory = actionCollectionFactory ?? throw new ArgumentNullException(nameof(actionCollectionFactory));
        this.udaHelperProvider = udaHelperProvider ?? throw new ArgumentNullException(nameof(udaHelperProvider));

        // The logger is named after the runtime type, so a subclass logs under its own full type
        // name.
        this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        // Kept so each context created in InvokeActionAsync gets the same logger provider.
        this.loggerProvider = loggerProvider;
    }

    /// <remarks>
    /// Give preference to explicit provided model when targeting a specific model, e.g., during copy scan, model transfer etc.
    /// </remarks>
    public async Task<IReadOnlyDictionary<string, object>> InvokeActionAsync(Syrora.MpHal.ChipService.ActionInfo actionInfo, IChipControllerProvider chipControllerProvider)
    {
        string sessionId = actionInfo.SessionId;
        string port = actionInfo.Port;
        SessionData sessionData = this.chipService.GetSessionData(sessionId);
        sessionData.DetectedInstruments.TryGetValue(port, out InstrumentDetails? instrumentDetails);
        // An explicitly targeted model takes precedence over the instrument detected on the port,
        // so copy scans or transfers run the target model's actions; the detected instrument is
        // only the fallback.
        HiidData hiidData = chipControllerProvider.TargetModel ?? instrumentDetails?.HiidData;

        // Repeated calls for the same hardware platform reuse one parsed collection instead of
        // parsing the XML again.
        var actionCollection = this.actionCollectionFactory.GetOrCreate(hiidData.Properties);

        // The lookup ignores case; an unknown name throws ArgumentException whose message lists
        // every available action name.
        var actionDefinition = actionCollection.GetAction(actionInfo.Name);
        // Input is checked against the action's input specification before any context is created
        // or any workflow step runs.
        actionDefinition.InputDefinition.Validate(actionInfo.Input);

        IUdaContext context = this.contextFactory.Create(chipControllerProvider, port, actionInfo.Name, this.loggerProvider);

        // Reading WorkflowBaseDefinition triggers the lazy workflow parse on first use, so a
        // broken or missing workflow surfaces here as the exception stored by the definition's
        // Lazy; the action functions are passed so the workflow can call bound functions.
        var udaWorkflowExecutor = new UdaWorkflowExecutor(actionDefinition.WorkflowBaseDefinition, context, this.udaHelperProvider, actionCollection.ActionFunctions);

        IReadOnlyDictionary<string, object> result = await udaWorkflowExecutor.ExecuteAsync(actionInfo.Input).ConfigureAwait(false);

        // The workflow's result must satisfy the output specification before it is returned to the
        // caller.
        actionDefinition.OutputDefinition.Validate(result);

        return result;
    }

    public override async Task<ActionActivityResult> InvokeActivityAsync(string sessionId, string port, ActionActivity actionActivity)
    {
        // Whitespace-only values are rejected like null, and both cases throw
        // ArgumentNullException.
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }

        ArgumentNullException.ThrowIfNull(actionActivity, nameof(actionActivity));

        this.logger?.Debug(() => FormattableString.Invariant($"InvokeActivityAsync begin {actionActivity.Name} port: '{port}'"));
        using (this.logger?.CreatePerformanceSensor("WorkflowProcessor", $"ActionActivityInvoker ({actionActivity.Name}) port:{port}"))
        {
            try
            {
                // The input is copied into a new dictionary, so the command does not share the
                // activity's dictionary instance.
                ActionChipCommand chipCommand = new ActionChipCommand
                {
                    ActionName = actionActivity.Name,
                    Input = new Dictionary<string, object>(actionActivity.Input),
                };

                // The returned command is cast back to ActionChipCommand to read its Output; a
                // different type throws InvalidCastException, which the general catch below wraps.
                ActionChipCommand result = (ActionChipCommand)await this.chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand)
                                                      .ConfigureAwait(false);

                return new ActionActivityResult(result.ActionName, result.Output);
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is logged as a warning only and rethrown with throw;, so callers
                // still see OperationCanceledException with its stack; the workflow name travels
                // in Data.
                this.logger?.Warn(string.Format(CultureInfo.InvariantCulture, "InvokeActivityAsync {0} port '{1}' was cancelled.", actionActivity.Name, port), nameof(InvokeActivityAsync));
                ex.Data.Add("WorkflowName", actionActivity.Name);
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure is wrapped in WorkflowActivityException; the workflow name
                // is attached to the inner exception's Data, and the wrapper is logged before it
                // is thrown.
                WorkflowActivityException wfe = new WorkflowActivityException("Workflow failed", ex);
                ex.Data.Add("WorkflowName", actionActivity.Name);
                this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "InvokeActivityAsync {0} port '{1}'.", actionActivity.Name, port), wfe, nameof(InvokeActivityAsync));
                throw wfe;
            }
            finally
            {
                // Runs on success, cancellation and failure, so each begin entry has a matching
                // end entry.
                this.logger?.Debug(() => FormattableString.Invariant($"InvokeActivityAsync end {actionActivity.Name} port '{port}'"));
            }
        }
    }

    /// <summary>
    /// Returns true only when the action exists and its workflow resolves to non-null. Reading
    /// WorkflowBaseDefinition forces the lazy parse, so a workflow that fails to parse throws here
    /// instead of returning false; the same holds for a placeholder definition, whose workflow
    /// throws NotSupportedException.
    /// </summary>
    public override bool HasActivity(string sessionId, string port, ActionActivity actionActivity)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }

        ArgumentNullException.ThrowIfNull(actionActivity, nameof(actionActivity));

        using (this.logger?.CreatePerformanceSensor("WorkflowProcessor", $"ActionActivityInvoker.HasActivity ({actionActivity.Name}) port:{port}"))
        {
            SessionData sessionData = this.chipService.GetSessionData(sessionId);
            // Unlike InvokeActionAsync, there is no target model and no TryGetValue here: a port
            // with no detected instrument throws KeyNotFoundException.
            IReadOnlyDictionary<string, object> hiidProperties = sessionData.DetectedInstruments[port].HiidData.Properties;
            IActionCollection actionCollection = this.actionCollectionFactory.GetOrCreate(hiidProperties);
            if (!actionCollection.TryGetAction(actionActivity.Name, out ActionDefinition? actionDefinition))
            {
                return false;
            }

            return actionDefinition.WorkflowBaseDefinition != null;
        }
    }
}
