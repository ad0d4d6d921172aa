using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda;

/// <summary>
/// Base class for a concrete UDA Workflow.
/// </summary>
internal class UdaWorkflowBase : IUdaWorkflow, IUdaWorkflowBase
{
    /// <summary>
    /// Steps are keyed by StepName, so names must be unique and non-null within one workflow.
    /// </summary>
    private readonly Dictionary<string, UdaStep> udaSteps;
    private readonly IEnumerable<UdaParameter> udaParameters;

    /// <summary>
    /// Gets the unique name of the task.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; }

    /// <summary>
    /// Gets the first step of the Workflow.
    /// </summary>
    public UdaStep FirstStep { get; }

    public UdaWorkflowBase(string name, string firstStep, IEnumerable<UdaStep> steps, IEnumerable<UdaParameter> parameters)
    {
        this.Name = name;
        // Two steps with the same name, or a step without a name, make ToDictionary throw, so the
        // workflow is never built.
        this.udaSteps = steps.ToDictionary(k => k.StepName!, v => v);
        // The parameter sequence is kept as given and is enumerated again on every GetParameters
        // call.
        this.udaParameters = parameters;

        // The first step must be among the given steps; otherwise construction fails with
        // InvalidOperationException.
        this.FirstStep = this.GetStep(firstStep);
    }

    public UdaStep GetStep(string name)
    {
        // An unknown name throws InvalidOperationException instead of returning null, so callers
        // can use the result without a null check.
        if (!this.udaSteps.TryGetValue(name, out UdaStep? step))
            throw new System.InvalidOperationException("Step not found: " + name);

        return step;
    }

    /// <summary>
    /// Gets the UdaParameters.
    /// </summary>
    public IEnumerable<UdaParameter> GetParameters()
    {
        // Each call returns new UdaParameter instances in an array, so callers that change them do
        // not touch the stored parameters.
        return udaParameters.Select(parameter => new UdaParameter(parameter)).ToArray();
    }
}
