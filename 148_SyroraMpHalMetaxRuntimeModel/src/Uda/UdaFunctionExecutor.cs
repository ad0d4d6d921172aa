using System.Collections.ObjectModel;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Executes UDA functions.
/// </summary>
internal class UdaFunctionExecutor : UdaExecutorBase, IUdaFunctionExecutor
{
    /// <summary>
    /// Context.
    /// </summary>
    private readonly IUdaContext context;

    /// <summary>
    /// Function provider.
    /// </summary>
    private readonly IUdaFunctionProvider? udaFunctionProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="UdaFunctionExecutor"/> class.
    /// </summary>
    /// <param name="workflow">Workflow to be executed.</param>
    /// <param name="context">UDA context.</param>
    public UdaFunctionExecutor(IUdaWorkflow workflow, IUdaContext context)
        : base(workflow)
    {
        // The single-argument constructor leaves the function provider null, so FunctionTask steps
        // later fail with InvalidOperationException.
        this.context = context ?? throw new ArgumentNullException(nameof(context));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UdaFunctionExecutor"/> class.
    /// </summary>
    /// <param name="workflow">Workflow to execute.</param>
    /// <param name="context">UDA context.</param>
    /// <param name="udaFunctionProvider">UDA function provider.</param>
    public UdaFunctionExecutor(
        IUdaWorkflow workflow,
        IUdaContext context,
        IUdaFunctionProvider udaFunctionProvider)
        : this(workflow, context)
    {
        this.udaFunctionProvider = udaFunctionProvider ?? throw new ArgumentNullException(nameof(udaFunctionProvider));
    }

    /// <summary>
    /// Execute the function.
    /// </summary>
    /// <param name="input">Input parameters.</param>
    /// <returns>Dictionary of result parameters.</returns>
    /// <exception cref="ArgumentException">Input value not defined.</exception>
    /// <exception cref="NotSupportedException">Function not handled.</exception>
    public IReadOnlyDictionary<string, object> Execute(IReadOnlyDictionary<string, object> input)
    {
        // Execute normally.
        PrepareInParameters(input);

        // Execution ends when a step returns a null next-step name, such as a Return whose
        // condition holds or a Proceed whose condition is false.
        UdaStep? step = Workflow.FirstStep;
        while (step != null)
        {
            step = ExecuteStep(step);
        }

        return this.ExtractOutParameters();
    }

    /// <summary>
    /// Execute a single step.
    /// </summary>
    /// <param name="step">Step to execute.</param>
    /// <returns>Next step to execute, or null if this was the last step.</returns>
    private UdaStep? ExecuteStep(UdaStep step)
    {
        // Function tasks, protocol tasks and actions are handled here; every other step type goes
        // to the shared base logic.
        string? nextStepName = step.StepType switch
        {
            UdaStepType.FunctionTask => this.ExecuteStepFunction(step),
            UdaStepType.ProtocolTask => throw new NotSupportedException(
                "Protocol task are not supported in functions"),
            UdaStepType.Action => ExecuteStepAction(step.GetArgumentsAsObjects(UdaParameters, this.context), step),
            _ => ExecuteStepInternal(step.GetArgumentsAsObjects(UdaParameters, this.context), step),
        };

        if (nextStepName == null)
        {
            return null;
        }

        return Workflow.GetStep(nextStepName);
    }

    /// <summary>
    /// Execute a UDA function step.
    /// </summary>
    /// <param name="step">Step to execute.</param>
    /// <returns>Name of next step.</returns>
    private string ExecuteStepFunction(UdaStep step)
    {
        if (this.udaFunctionProvider == null)
        {
            throw new InvalidOperationException("Missing function provider.");
        }

        UdaStepFunctionTask functionStep = ValidateCast<UdaStepFunctionTask>(step);

        // Save current dict.
        var saveParameters = step.GetNamedArguments(UdaParameters, context);
        // The arguments are wrapped read-only so the called function cannot change the caller's
        // argument dictionary.
        var parameterDictionary = new ReadOnlyDictionary<string, object>(saveParameters);

        // Execute function
        IReadOnlyDictionary<string, object> results = this.udaFunctionProvider.ExecuteFunction(
            functionStep.FunctionTask,
            parameterDictionary);

        // Save results
        foreach (UdaResult result in functionStep.Results)
        {
            // Find result value.
            string resultName = result.Name;
            // Every declared result must be returned by the called function; extra returned values
            // are ignored.
            if (!results.TryGetValue(resultName, out object? value))
            {
                throw new InvalidOperationException("Result is not defined: " + resultName + ".");
            }

            // Save result in parameter.
            string targetSlot = result.TargetSlot;
            if (!UdaParameters.TryGetValue(targetSlot, out UdaParameter? parameter))
            {
                throw new InvalidOperationException("Parameter is not defined: " + targetSlot + ".");
            }

            // Goes through the parameter setter, so returned values are type- and
            // enumeration-checked as they are stored.
            parameter.Value = value;
        }

        return step.NextStep;
    }

    private string ExecuteStepAction(IEnumerable<object> arguments, UdaStep step)
    {
        UdaStepAction stepAction = ValidateCast<UdaStepAction>(step);

        this.context.ExecuteAction(
            stepAction.Action,
            arguments.ToArray(),
            result =>
            {
                // Save result in target slot.
                if (result != null && !string.IsNullOrEmpty(stepAction.TargetSlot))
                {
                    string targetSlot = stepAction.TargetSlot;

                    if (!UdaParameters.TryGetValue(targetSlot, out UdaParameter? parameter))
                    {
                        throw new InvalidOperationException("Parameter is not defined: " + targetSlot + ".");
                    }

                    parameter.Value = result;
                }
            },
            step.StepName);

        return step.NextStep;
    }
}
