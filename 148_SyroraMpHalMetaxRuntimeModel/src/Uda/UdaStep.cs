using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Base class for UDA steps in which the protocol is executed
/// </summary>
public abstract class UdaStep
{
    /// <summary>
    /// Gets the step type.
    /// </summary>
    /// <value>
    /// The step type.
    /// </value>
    public UdaStepType StepType { get; protected set; }

    /// <summary>
    /// Gets or sets the name of the step.
    /// </summary>
    /// <value>
    /// The name of the step.
    /// </value>
    public string? StepName { get; set; }

    /// <summary>
    /// Gets or sets the name of the next step.
    /// </summary>
    /// <value>
    /// The name of the next step.
    /// </value>
    public string? NextStep { get; set; }

    /// <summary>
    /// Gets or sets the target slot.
    /// Name of local variable which is the target of the step.
    /// </summary>
    /// <value>
    /// The target slot.
    /// </value>
    public string? TargetSlot { get; set; }

    /// <summary>
    /// Get the input and local parameters for the step
    /// </summary>
    public List<IUdaArgument> Arguments { get; set; }

    /// <summary>
    /// Every step starts with an empty argument list, so the argument readers below never meet a
    /// null list unless Arguments is later set to null.
    /// </summary>
    protected UdaStep(UdaStepType stepType)
    {
        this.StepType = stepType;
        this.Arguments = new List<IUdaArgument>();
    }

    /// <summary>
    /// Retrieves the value of each argument.
    /// </summary>
    /// <param name="context">Evaluation context - providers for bindable resources.</param>
    /// <returns>Argument values in the same order as <see cref="Arguments"/>.</returns>
    public List<object?> GetArgumentsAsObjects(Dictionary<string, UdaParameter> input, IUdaContext context)
    {
        // Values are gathered in the order of Arguments; an empty list gives an empty result, not
        // null.
        var values = new List<object?>();
        foreach (var argument in this.Arguments)
        {
            // StepName is passed along so each argument can tell which step it is being resolved
            // for, and it may be null.
            var val = argument.GetValue(input, context, StepName);
            values.Add(val);
        }

        return values;
    }

    /// <summary>
    /// Asynchronously retrieves the value of each argument.
    /// </summary>
    /// <param name="context">Evaluation context - providers for bindable resources.</param>
    /// <returns>Argument values in the same order as <see cref="Arguments"/>.</returns>
    public async Task<List<object?>> GetArgumentsAsync(Dictionary<string, UdaParameter> input, IUdaContext context)
    {
        // Arguments are awaited one at a time, so each value resolves only after the previous one
        // has finished and the order matches Arguments.
        var result = new List<object?>();
        foreach (var argument in this.Arguments)
        {
            object? val = await argument.GetValueAsync(input, context, StepName).ConfigureAwait(false);
            result.Add(val);
        }

        return result;
    }

    /// <summary>
    /// Retrieves the value of each argument with the argument name as the identifier.
    /// </summary>
    /// <param name="context">Evaluation context - providers for bindable resources.</param>
    /// <returns>Named argument values where the dictionary key is the argument name.</returns>
    public Dictionary<string, object?> GetNamedArguments(Dictionary<string, UdaParameter> input, IUdaContext context)
    {
        // Argument names must be unique within a step: Dictionary.Add throws ArgumentException on
        // a duplicate name and on a null name.
        var namedArguments = new Dictionary<string, object?>();
        foreach (var argument in this.Arguments)
        {
            var val = argument.GetValue(input, context, StepName);
            // A later value never replaces an earlier one under the same name; the call throws
            // instead.
            namedArguments.Add(argument.Name, val);
        }

        return namedArguments;
    }

    /// <summary>
    /// Asynchronously retrieves the value of each argument with the argument name as the identifier.
    /// </summary>
    /// <param name="context">Evaluation context - providers for bindable resources.</param>
    /// <returns>Named argument values where the dictionary key is the argument name.</returns>
    public async Task<Dictionary<string, object?>> GetNamedArgumentsAsync(IDictionary<string, UdaParameter> input, IUdaContext context)
    {
        // Same uniqueness rule as GetNamedArguments, but each value is awaited in turn before the
        // next argument is read.
        var namedArguments = new Dictionary<string, object?>();
        foreach (var argument in this.Arguments)
        {
            var val = await argument.GetValueAsync(input, context, StepName).ConfigureAwait(false);
            namedArguments.Add(argument.Name, val);
        }

        return namedArguments;
    }
}
