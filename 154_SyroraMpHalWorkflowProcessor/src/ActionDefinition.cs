/*
 * Describes one action: its name, its input and output parameter specifications built from the
 * ActionXml, and its workflow, which is built lazily. With ExecutionAndPublication the factory
 * runs only once even under concurrent readers, and an exception it throws is cached and rethrown
 * on every later read of WorkflowBaseDefinition.
 */
using System;
using System.Threading;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using Syrora.MpHal.WorkflowProcessor.Xml;

namespace Syrora.MpHal.WorkflowProcessor;

internal class ActionDefinition
{
    private readonly Lazy<IUdaWorkflow> workflowdefinition;

    public string Name { get; private set; }

    public ParameterSpecification InputDefinition { get; private set; }

    public ParameterSpecification OutputDefinition { get; private set; }

    public IUdaWorkflow WorkflowBaseDefinition => this.workflowdefinition.Value;

    public ActionDefinition(ActionXml actionElement, VariablesCollection variablesCollection, Func<IUdaWorkflow> udaWorkflowFunc)
    {
        ArgumentNullException.ThrowIfNull(actionElement, nameof(actionElement));

        this.Name = actionElement.Name;
        this.InputDefinition = new ParameterSpecification(actionElement.Inputs, variablesCollection, Directions.In);
        this.OutputDefinition = new ParameterSpecification(actionElement.Outputs, variablesCollection, Directions.Out);
        this.workflowdefinition = new Lazy<IUdaWorkflow>(udaWorkflowFunc, LazyThreadSafetyMode.ExecutionAndPublication);
    }
}
