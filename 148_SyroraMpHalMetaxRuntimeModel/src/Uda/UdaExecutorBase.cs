namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Executor base class. Concrete implementations are <see cref="UdaWorkflowExecutor"/> and <see cref="UdaFunctionExecutor"/>.
/// </summary>
public abstract class UdaExecutorBase
{
    /// <summary>
    /// Stack of loop contexts.
    /// </summary>
    private readonly Stack<LoopContext> loopExecutionContexts = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="UdaExecutorBase"/> class.
    /// </summary>
    /// <param name="workflow">Workflow to execute.</param>
    protected UdaExecutorBase(IUdaWorkflow workflow)
    {
        // A null workflow is rejected before any parameter lookup is built from it.
        Workflow = workflow ?? throw new ArgumentNullException(nameof(workflow));

        var parameters = workflow.GetParameters().ToArray();

        // ToDictionary throws on two parameters with the same name, so a workflow with duplicate
        // parameter names fails at construction.
        UdaParameters = parameters
            .ToDictionary(
                parameter => parameter.Name,
                parameter => parameter);
    }

    /// <summary>
    /// The function or protocol workflow being executed.
    /// </summary>
    protected IUdaWorkflow Workflow { get; }

    /// <summary>
    /// All available parameters.
    /// Iput parameters are initialized with their provided values. 
    /// Output and temporary parameters are uninitialized.
    /// </summary>
    protected Dictionary<string, UdaParameter> UdaParameters { get; }

    /// <summary>
    /// Initialize all workflow parameters.
    /// Input parameters are initialized with their provided values.
    /// Output and temporary parameters are uninitialized.
    /// </summary>
    /// <param name="input">Input parameter values.</param>
    /// <exception cref="ArgumentException"></exception>
    protected void PrepareInParameters(IReadOnlyDictionary<string, object> input)
    {
        // Initialize in parameters
        foreach ((string parameterName, object value) in input)
        {
            // Only names the workflow declares are accepted; an unknown input name aborts
            // preparation with the earlier inputs already set.
            if (!UdaParameters.TryGetValue(parameterName, out UdaParameter? parameter))
            {
                throw new ArgumentException("Parameter is not defined: " + parameterName);
            }

            // The setter checks type and enumeration, so a badly typed or null input throws here
            // rather than during a step.
            parameter.Value = value;
        }
    }

    /// <summary>
    /// Extract the output parameters.
    /// </summary>
    /// <returns>Dictionary of result parameters.</returns>
    protected IReadOnlyDictionary<string, object> ExtractOutParameters()
    {
        // Result throws for an output parameter that was never assigned, so every Out parameter
        // must hold a value when the workflow ends.
        return UdaParameters
            .Where(v => v.Value.Direction == Direction.Out)
            .ToDictionary(k => k.Key, v => v.Value.Result);
    }

    /// <summary>
    /// Execute a single step and return the name of the step to become the next.
    /// </summary>
    /// <param name="stepArguments"> Argument(s) to the step.</param>
    /// <param name="step">Step to execute.</param>
    /// <returns>Name of the next step to execute.</returns>
    protected string ExecuteStepInternal(IEnumerable<object> stepArguments, UdaStep step)
    {
        // At start, always step inside or init UdaStepFor and UdaStepWhile.
        LoopContext? loopContext = GetOrInitCurrentLoopContext(step);

        // The loop context is resolved before dispatch because While, For and Break all depend on
        // the stack being up to date for this step.
        return step.StepType switch
        {
            UdaStepType.AssignValue => ExecuteStepAssignValue(stepArguments, step),
            UdaStepType.AssignSource => ExecuteStepAssignSource(stepArguments, step),
            UdaStepType.Goto => ExecuteOptionalArgumentPointStep<UdaStepGoto>(stepArguments, step,
                gotoStep => gotoStep.PointStep,
                gotoStep => gotoStep.NextStep),
            UdaStepType.Do => ExecuteOptionalArgumentPointStep<UdaStepDo>(stepArguments, step,
                doStep => doStep.PointStep,
                doStep => doStep.NextStep),
            UdaStepType.Return => ExecuteOptionalArgumentPointStep<UdaStepReturn>(stepArguments, step,
                _ => null,
                returnStep => returnStep.NextStep),
            UdaStepType.Proceed => ExecuteOptionalArgumentPointStep<UdaStepProceed>(stepArguments, step,
                proceedStep => proceedStep.NextStep,
                _ => null),
            UdaStepType.None => ExecuteStepNone(step),
            UdaStepType.Increase => ExecuteStepIncrease(step),
            UdaStepType.Decrease => ExecuteStepDecrease(step),
            UdaStepType.Throw => ExecuteStepThrow(stepArguments, step),
            UdaStepType.If => ExecuteRequiredArgumentPointStep<UdaStepIf>(stepArguments, step,
                ifStep => ifStep.PointStep,
                ifStep => ifStep.NextStep),
            UdaStepType.ElseIf => ExecuteRequiredArgumentPointStep<UdaStepElseIf>(stepArguments, step,
                elseifStep => elseifStep.PointStep,
                elseifStep => elseifStep.NextStep),
            UdaStepType.Else => ExecuteStepElse(step),
            UdaStepType.While => ExecuteStepWhile(stepArguments, step, loopContext!),
            UdaStepType.For => ExecuteStepFor(stepArguments, step, loopContext!),
            UdaStepType.Break => ExecuteOptionalArgumentPointStep<UdaStepBreak>(stepArguments, step,
                breakStep =>
                {
                    // A break outside any loop finds an empty stack and is reported as a workflow
                    // error.
                    if (loopContext == null)
                    {
                        throw new WorkflowRuntimeException("Encountered a break statement that is not inside a loop.");
                    }

                    // The loop is popped before jumping away, so re-entering the loop step later
                    // starts a fresh context and, for a For step, resets the counter to 0.
                    RemoveLoopContext(loopContext);

                    return breakStep.PointStep;
                },
                breakStep => breakStep.NextStep),
            UdaStepType.Continue => ExecuteOptionalArgumentPointStep<UdaStepContinue>(stepArguments, step,
                continueStep => continueStep.PointStep,
                continueStep => continueStep.NextStep),
            _ => throw new ArgumentOutOfRangeException(
                $"Unknown step type: {step.StepType}."),
        };
    }

    private string ExecuteStepAssignSource(IEnumerable<object> stepArguments, UdaStep step)
    {
        UdaStepAssignSource assignStep = ValidateCast<UdaStepAssignSource>(step);

        // The source slot must already hold a value; the null-forgiving read passes an unassigned
        // slot on, and the setter then throws.
        UdaParameter sourceParameter = UdaParameters[assignStep.SourceSlot];
        AssignValue(stepArguments, assignStep, sourceParameter.Value!);

        return step.NextStep;
    }

    private string ExecuteStepAssignValue(IEnumerable<object> stepArguments, UdaStep step)
    {
        UdaStepAssignValue assignStep = ValidateCast<UdaStepAssignValue>(step);

        AssignValue(stepArguments, assignStep, assignStep.Value!);

        return step.NextStep;
    }

    /// <summary>
    /// The argument count selects the shape of the value: none copies it whole, one picks a struct
    /// field, two index an array then a field, three index a matrix twice then a field.
    /// </summary>
    private void AssignValue(IEnumerable<object> stepArguments, UdaStep step, object value)
    {
        var arguments = stepArguments.ToList();
        if (arguments.Count == 0)
        {
            // Non indexed assign
            UdaParameters[step.TargetSlot].Value = value;
            return;
        }

        if (arguments.Count == 1)
        {
            // Struct assign.
            var structValue = (Dictionary<string, object>)value;
            // For example, with arguments ("gain") the target receives value["gain"]; a missing
            // key throws KeyNotFoundException.
            UdaParameters[step.TargetSlot].Value = structValue[(string)arguments[0]];
            return;
        }

        if (arguments.Count == 2)
        {
            // Array assign
            var arrayValue = (Dictionary<string, object>[])value;
            // For example, with arguments (2, "gain") the target receives value[2]["gain"].
            UdaParameters[step.TargetSlot].Value = arrayValue[(int)arguments[0]][(string)arguments[1]];
            return;
        }

        if (arguments.Count == 3)
        {
            // Matrix assign
            var matrixValue = (Dictionary<string, object>[][])value;
            UdaParameters[step.TargetSlot].Value = matrixValue[(int)arguments[0]][(int)arguments[1]][(string)arguments[2]];
            return;
        }

        // Four or more arguments have no defined meaning and are rejected.
        throw new InvalidOperationException("Invalid number of arguments");
    }

    private static string ExecuteStepNone(UdaStep step)
    {
        UdaStepNone noneStep = ValidateCast<UdaStepNone>(step);
        return noneStep.NextStep;
    }

    private string ExecuteStepIncrease(UdaStep step)
    {
        UdaStepIncrease stepIncrease = ValidateCast<UdaStepIncrease>(step);

        UdaParameter sourceParameter = UdaParameters[stepIncrease.SourceSlot];
        UdaParameter targetParameter = UdaParameters[stepIncrease.TargetSlot];

        // Both slots must be declared int; any other type, including other numeric types, throws.
        if (targetParameter.ParameterType == typeof(int) && sourceParameter.ParameterType == typeof(int))
        {
            // Plain int arithmetic: int.MaxValue + 1 wraps to int.MinValue unless checked
            // arithmetic is enabled.
            int increasedValue = (int)sourceParameter.Value! + 1;
            UdaParameters[stepIncrease.TargetSlot].Value = increasedValue;
        }
        else
        {
            throw new ArgumentException($"Type mismatch in incr step, unsupported target slot parameter type.");
        }

        return step.NextStep;
    }

    private string ExecuteStepDecrease(UdaStep step)
    {
        UdaStepDecrease stepDecrease = ValidateCast<UdaStepDecrease>(step);

        UdaParameter sourceParameter = UdaParameters[stepDecrease.SourceSlot];
        UdaParameter targetParameter = UdaParameters[stepDecrease.TargetSlot];

        if (targetParameter.ParameterType == typeof(int) && sourceParameter.ParameterType == typeof(int))
        {
            // Plain int arithmetic: int.MinValue - 1 wraps to int.MaxValue unless checked
            // arithmetic is enabled.
            int decreasedValue = (int)sourceParameter.Value! - 1;
            UdaParameters[stepDecrease.TargetSlot].Value = decreasedValue;
        }
        else
        {
            throw new ArgumentException($"Type mismatch in incr step, unsupported target slot parameter type.");
        }

        return step.NextStep;
    }

    private static string ExecuteStepThrow(IEnumerable<object> arguments, UdaStep step)
    {
        ValidateCast<UdaStepThrow>(step);
        var argumentList = arguments.ToList();
        // At most one argument, used as the message; it must be a string or the cast throws
        // InvalidCastException.
        if (argumentList.Count > 1)
        {
            throw new ArgumentException($"More than one argument given for a throw step.");
        }

        string errorMessage = "Throw encountered while processing workflow.";
        if (argumentList.Count == 1)
        {
            errorMessage = (string)argumentList[0];
        }

        // This step always throws, so the string return type is never used.
        throw new WorkflowRuntimeException(errorMessage);
    }

    private static string ExecuteStepElse(UdaStep step)
    {
        UdaStepElse elseStep = ValidateCast<UdaStepElse>(step);
        return elseStep.NextStep;
    }

    /// <summary>
    /// Execute a while-loop step and return the name of the step to become the next.
    /// </summary>
    /// <param name="arguments">Argument.</param>
    /// <param name="step">While-loop step to execute.</param>
    /// <param name="loopContext">Context of the loop.</param>
    /// <returns>Name of the next step to execute.</returns>
    private string ExecuteStepWhile(IEnumerable<object> arguments, UdaStep step, LoopContext loopContext)
    {
        UdaStepWhile whileStep = ValidateCast<UdaStepWhile>(step);
        var externalArgument = arguments.SingleOrDefault();
        // A missing argument counts as true, so a While without a condition keeps looping until a
        // break or a jump leaves it.
        if (externalArgument == null || (externalArgument is bool boolValue && boolValue))
        {
            return whileStep.PointStep;
        }

        // The loop context is popped only when the loop exits, so the next visit to this step
        // creates a new context.
        RemoveLoopContext(loopContext);
        return step.NextStep;
    }

    /// <summary>
    /// Execute a for-loop step and return the name of the step to become the next.
    /// </summary>
    /// <param name="arguments">Argument.</param>
    /// <param name="step">For-loop step to execute.</param>
    /// <param name="loopContext">Context of the loop.</param>
    /// <returns>Name of the next step to execute.</returns>
    private string ExecuteStepFor(IEnumerable<object> arguments, UdaStep step, LoopContext loopContext)
    {
        UdaStepFor forStep = ValidateCast<UdaStepFor>(step);

        // The single argument is the number of for-loop iterations.
        var numberOfIterations = (int)arguments.Single();

        // The counter is set to 0 when the context is created and raised by 1 on each later visit,
        // so with 3 iterations the body runs for values 0, 1 and 2.
        var loopVariable = (int)UdaParameters[loopContext.LoopingContainerSlotName].Value!;

        if (loopVariable < numberOfIterations)
        {
            return forStep.PointStep;
        }

        RemoveLoopContext(loopContext);
        return step.NextStep;
    }

    /// <summary>
    /// Execute the step, executing the point step or going to the next step based on argument evaluation. 
    /// The latter only if the argument is given and evaluates to false.
    /// </summary>
    /// <typeparam name="T">Type of step</typeparam>
    /// <param name="arguments">Argument to evaluate.</param>
    /// <param name="step">Step to execute</param>
    /// <param name="argumentTrueDelegate">Delegate to execute when argument evaluates to true, or is empty.</param>
    /// <param name="argumentFalseDelegate">Delegate to execute when argument evaluates to false.</param>
    /// <returns>Name of the step to be the next to execute.</returns>
    private static string ExecuteOptionalArgumentPointStep<T>(IEnumerable<object> arguments, UdaStep step, Func<T, string> argumentTrueDelegate, Func<T, string> argumentFalseDelegate) where T : UdaStep
    {
        T @do = ValidateCast<T>(step);
        // SingleOrDefault throws when more than one argument is given; zero arguments, or true,
        // take the first delegate.
        var argument = arguments.SingleOrDefault();
        // Any non-bool argument that is not null, such as 1, counts as false.
        if (argument == null || (argument is bool boolValue && boolValue))
        {
            return argumentTrueDelegate(@do);
        }

        return argumentFalseDelegate(@do);
    }

    /// <summary>
    /// Execute the step, executing the point step if the argument evaluates to true. Going to the next step if it evaluates to false.
    /// Where the argument is required. An exception is thrown if it is empty or evaluates to anything else than boolean.
    /// </summary>
    /// <typeparam name="T">Type of step</typeparam>
    /// <param name="arguments">Argument to evaluate.</param>
    /// <param name="step">Step to execute</param>
    /// <param name="argumentTrueDelegate">Delegate to execute when argument evaluates to true.</param>
    /// <param name="argumentFalseDelegate">Delegate to execute when argument evaluates to false.</param>
    /// <returns>Name of the step to be the next to execute.</returns>
    private static string ExecuteRequiredArgumentPointStep<T>(IEnumerable<object> arguments, UdaStep step, Func<T, string> argumentTrueDelegate, Func<T, string> argumentFalseDelegate) where T : UdaStep
    {
        T @if = ValidateCast<T>(step);
        // Single throws when there are zero or several arguments; a non-bool argument counts as
        // false, not as an error.
        var argument = arguments.Single();
        if (argument is bool boolValue && boolValue)
        {
            return argumentTrueDelegate(@if);
        }

        return argumentFalseDelegate(@if);
    }

    /// <summary>
    /// Validate that given step is of given type.
    /// </summary>
    /// <typeparam name="T">Type of step.</typeparam>
    /// <param name="step">Given step.</param>
    /// <returns>step cast to T.</returns>
    /// <exception cref="ArgumentException">Thrown when step cannot be cast to T.</exception>
    protected static T ValidateCast<T>(UdaStep step) where T : UdaStep
    {
        if (step is not T udaStep)
        {
            throw new ArgumentException("Step is not of correct type", nameof(step));
        }

        return udaStep;
    }

    /// <summary>
    /// Retrieves the current loop context, if any exists. If encountering a new loop step and this cannot be found, init a new loop step.
    /// </summary>
    /// <param name="step">Step needed the loop context for.</param>
    /// <returns>Loop context or null.</returns>
    private LoopContext? GetOrInitCurrentLoopContext(UdaStep step)
    {
        // Only While and For steps create or advance a context; every other step just sees the
        // innermost active loop, or null.
        return step.StepType switch
        {
            UdaStepType.While => InitWhileStepContext(step),
            UdaStepType.For => InitForStepContext(step),
            _ => GetCurrentLoopContext()
        };
    }

    private LoopContext InitForStepContext(UdaStep step)
    {
        UdaStepFor forStep = ValidateCast<UdaStepFor>(step);

        // The counter slot is reset only when the context is new; a revisit from the loop body
        // increments it before the bound check.
        return GetOrCreateLoopContext(
            forStep,
            loopContext => UdaParameters[loopContext.LoopingContainerSlotName].Value = 0,
            loopContext => UdaParameters[loopContext.LoopingContainerSlotName].Value = (int)UdaParameters[loopContext.LoopingContainerSlotName].Value! + 1);
    }

    private LoopContext InitWhileStepContext(UdaStep step)
    {
        ValidateCast<UdaStepWhile>(step);

        return GetOrCreateLoopContext(step);
    }

    /// <summary>
    /// Tries to retrieve the loop context for given step, if not active, init new.
    /// If a new loop context is created, a pre create action is called on it. Else a get action.
    /// </summary>
    /// <param name="step">Step to get the loop context for.</param>
    /// <param name="preCreateAction">Action to call when creating a new loop context.</param>
    /// <param name="getAction">Action to call when re-using an existing loop context.</param>
    /// <returns>Loop context.</returns>
    private LoopContext GetOrCreateLoopContext(
        UdaStep step,
        Action<LoopContext>? preCreateAction = null,
        Action<LoopContext>? getAction = null)
    {
        // Create new loop step context/detect new loop step

        // If loop execution stack is empty, or current step is in none-loop container,
        // create new loop context.
        if (loopExecutionContexts.Count == 0 || loopExecutionContexts.Peek().LoopStepName != step.StepName)
        {
            // Only For steps have a counter slot; While contexts carry null.
            var loopControlParameterInstanceName = (step as UdaStepFor)?.TargetSlot;
            var loopContext = new LoopContext(step.StepName, loopControlParameterInstanceName);
            loopExecutionContexts.Push(loopContext);

            preCreateAction?.Invoke(loopContext);

            return loopContext;
        }

        var inLoopLoopContext = loopExecutionContexts.Peek();

        getAction?.Invoke(inLoopLoopContext);

        return inLoopLoopContext;
    }

    /// <summary>
    /// Returns the loop context relating to the current (most inner) loop.
    /// </summary>
    /// <returns>Current loop context, or null if no context exists.</returns>
    private LoopContext? GetCurrentLoopContext()
    {
        if (loopExecutionContexts.Count > 0)
        {
            return this.loopExecutionContexts.Peek();
        }

        return null;
    }

    /// <summary>
    /// Remove loop context from stack.
    /// Notice that for simplicity, the provided loop context must correspond to the top-level loop context.
    /// </summary>
    /// <param name="loopContext">Inner-most loop context.</param>
    /// <exception cref="WorkflowRuntimeException">Provided loop context is not inner-most.</exception>
    private void RemoveLoopContext(LoopContext loopContext)
    {
        // The top context is popped before the comparison, so on a mismatch the stack has already
        // lost an entry when the exception is thrown.
        LoopContext poppedContext = this.loopExecutionContexts.Pop();
        if (!ReferenceEquals(poppedContext, loopContext))
        {
            throw new WorkflowRuntimeException("The loop context to remove does not correspond to the inner most loop.");
        }
    }

    /// <summary>
    /// Container for a loop context.
    /// </summary>
    private class LoopContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoopContext"/> class.
        /// </summary>
        /// <param name="loopStepName">Name of the loop step.</param>
        /// <param name="loopingContainerSlotName">Name of slot holding the loop control.</param>
        public LoopContext(string loopStepName, string? loopingContainerSlotName)
        {
            this.LoopStepName = loopStepName;
            this.LoopingContainerSlotName = loopingContainerSlotName;
        }

        /// <summary>
        /// Name of loop step.
        /// </summary>
        public string LoopStepName { get; }

        /// <summary>
        /// Name of slot holding loop control information.
        /// </summary>
        public string? LoopingContainerSlotName { get; }
    }
}
