/*
 * Runs a Uda workflow step by step. Each step's arguments are evaluated against the workflow's
 * live UdaParameters, the step is dispatched by type, declared results are written back into named
 * parameter slots, and the step's NextStep name selects the step that follows. Function steps go
 * to the helper provider through a table keyed by definition Path. Protocol, workflow and action
 * steps go to the context. Required inputs are validated before preparation, and out parameters
 * are extracted after the last step.
 */
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.WorkflowProcessor.Uda;

internal class UdaWorkflowExecutor(
    IUdaWorkflow workflow,
    IUdaContext context,
    IUdaHelperProvider helpers,
    IEnumerable<ActionFunctionDefinition> functionDefinitions) : UdaExecutorBase(workflow), IUdaWorkflowExecutor
{
    private readonly IUdaContext context = context ?? throw new ArgumentNullException(nameof(context));
    private readonly IUdaHelperProvider helpers = helpers ?? throw new ArgumentNullException(nameof(helpers));
    /// <summary>
    /// The table is keyed by Path, so two definitions with the same Path make ToDictionary throw
    /// during construction.
    /// </summary>
    private readonly IDictionary<string, UdaFunctionInfo> helperInfos =
        functionDefinitions?.ToDictionary(h => h.Path, h => new UdaFunctionInfo(h.HiidProperties, default(FunctionType), h.Name, h.HelperName))
        ?? throw new ArgumentNullException(nameof(functionDefinitions));

    public async Task<IReadOnlyDictionary<string, object>> ExecuteAsync(IReadOnlyDictionary<string, object> input)
    {
        ValidateInParameters(input);

        PrepareInParameters(input);

        // The loop body is empty because ExecuteStepAsync both runs the step and returns the next
        // one. A null next step ends the workflow.
        for (UdaStep step = Workflow.FirstStep; step != null; step = await ExecuteStepAsync(step).ConfigureAwait(false))
        {
        }

        return ExtractOutParameters();
    }

    private async Task<UdaStep> ExecuteStepAsync(UdaStep step)
    {
        // Every branch passes UdaParameters itself, so each step sees the values written by
        // earlier steps.
        var stepName = step.StepType switch
        {
            UdaStepType.Function => await ExecuteStepFunctionTask(UdaParameters, step).ConfigureAwait(false),
            UdaStepType.ProtocolTask => await ExecuteStepProtocolTaskAsync(UdaParameters, step).ConfigureAwait(false),
            UdaStepType.WorkflowTask => await ExecuteStepWorkflowTaskAsync(UdaParameters, step).ConfigureAwait(false),
            UdaStepType.Action => await ExecuteStepActionAsync(UdaParameters, step).ConfigureAwait(false),
            _ => ExecuteStepInternal(await step.GetArgumentsAsync(UdaParameters, context).ConfigureAwait(false), step),
        };
        // A null NextStep name ends the run; any other name is resolved through Workflow.GetStep.
        return stepName != null ? Workflow.GetStep(stepName) : null;
    }

    private async Task<string> ExecuteStepFunctionTask(Dictionary<string, UdaParameter> input, UdaStep step)
    {
        var stepFunctionTask = ValidateCast<UdaStepFunctionTask>(step);

        // FunctionTask is matched against definition Paths, not names, and an unknown path fails
        // the step with ArgumentException.
        if (!this.helperInfos.TryGetValue(stepFunctionTask.FunctionTask, out UdaFunctionInfo helperInfo))
        {
            throw new ArgumentException("The ActionFunctionDefinitions doesn't contain the FunctionTask '" + stepFunctionTask.FunctionTask + "'", "step");
        }

        var inputForHelper = await step.GetNamedArgumentsAsync(input, context).ConfigureAwait(false);
        // The helper runs synchronously even inside this async method.
        var result = helpers.ExecuteFunction(helperInfo, inputForHelper);
        foreach (var r in stepFunctionTask.Results)
        {
            var slot = r.TargetSlot;
            if (!UdaParameters.TryGetValue(slot, out UdaParameter param))
            {
                throw new InvalidOperationException($"Parameter is not defined: {slot}");
            }
            // Each declared result name must exist in the returned dictionary, or the indexer
            // throws. Its value replaces whatever the target slot held.
            param.Value = result[r.Name];
        }
        return step.NextStep;
    }

    private async Task<string> ExecuteStepProtocolTaskAsync(Dictionary<string, UdaParameter> input, UdaStep step)
    {
        var stepProtocolTask = ValidateCast<UdaStepProtocolTask>(step);

        Dictionary<string, object> inputForTask = await step.GetNamedArgumentsAsync(input, context).ConfigureAwait(false);

        // Protocol and workflow tasks follow the same pattern as function steps but are delegated
        // to the context, which receives the step name.
        IDictionary<string, object> result =
            await context.ExecuteProtocolTaskAsync(stepProtocolTask.ProtocolTask, inputForTask, step.StepName).ConfigureAwait(false);

        foreach (var r in stepProtocolTask.Results)
        {
            var slot = r.TargetSlot;
            if (!UdaParameters.TryGetValue(slot, out UdaParameter param))
            {
                throw new InvalidOperationException($"Parameter is not defined: {slot}");
            }
            param.Value = result[r.Name];
        }

        return step.NextStep;
    }

    private async Task<string> ExecuteStepWorkflowTaskAsync(Dictionary<string, UdaParameter> input, UdaStep step)
    {
        var stepWorkflowTask = ValidateCast<UdaStepWorkflowTask>(step);

        var inputForTask = await step.GetNamedArgumentsAsync(input, context).ConfigureAwait(false);
        var result = await context.ExecuteWorkflowTaskAsync(stepWorkflowTask.WorkflowTask, inputForTask, step.StepName).ConfigureAwait(false);

        foreach (var r in stepWorkflowTask.Results)
        {
            var slot = r.TargetSlot;
            if (!UdaParameters.TryGetValue(slot, out UdaParameter param))
            {
                throw new InvalidOperationException($"Parameter is not defined: {slot}");
            }
            param.Value = result[r.Name];
        }
        return step.NextStep;
    }

    private async Task<string> ExecuteStepActionAsync(Dictionary<string, UdaParameter> input, UdaStep step)
    {
        var stepAction = ValidateCast<UdaStepAction>(step);

        // Action steps take positional arguments, unlike the other task types, which take named
        // ones.
        var args = await step.GetArgumentsAsync(input, context).ConfigureAwait(false);
        await context.ExecuteActionAsync(stepAction.Action, args.ToArray(), (result) =>
        {
            // A null result or an empty TargetSlot leaves the parameters untouched, so the
            // action's side effects alone count.
            if (result != null && !string.IsNullOrEmpty(stepAction.TargetSlot))
            {
                var slot = stepAction.TargetSlot;
                if (!UdaParameters.TryGetValue(slot, out UdaParameter param))
                {
                    throw new InvalidOperationException($"Parameter is not defined: {slot}");
                }
                param.Value = result;
            }
        }, step.StepName).ConfigureAwait(false);

        return step.NextStep;
    }

    private void ValidateInParameters(IReadOnlyDictionary<string, object> input)
    {
        // A parameter is required only if it is In and has no default. For example, an In
        // parameter "Gain" with no default that is absent from the input produces "<workflow> is
        // missing input parameter(s): Gain".
        var unmatched = UdaParameters.Where(p => p.Value.Direction == Direction.In && p.Value.DefaultValue == null && !input.ContainsKey(p.Key));
        if (unmatched.Any())
        {
            throw new ArgumentException($"{Workflow.Name} is missing input parameter(s): {string.Join(", ", unmatched.Select(p => p.Key))}");
        }
    }
}
