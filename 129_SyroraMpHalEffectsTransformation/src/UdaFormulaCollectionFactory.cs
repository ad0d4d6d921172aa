/*
 * Turns the model provider's effects dataflow and worker XML for a hiidProperties dictionary into
 * UDA workflow collections. Each dataflow or worker is built through IUdaWorkflowFactory as a
 * dataflow or function workflow respectively. Either method returns an empty collection when the
 * provider returns null for those properties.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.EffectsTransformationEngine;
internal class UdaFormulaCollectionFactory : IUdaFormulaCollectionFactory
{
    private readonly ITransformationModelProvider transformationModelProvider;
    private readonly IUdaWorkflowFactory udaWorkflowFactory;

    public UdaFormulaCollectionFactory(ITransformationModelProvider transformationModelProvider, IUdaWorkflowFactory udaWorkflowFactory)
    {
        this.transformationModelProvider = transformationModelProvider;
        this.udaWorkflowFactory = udaWorkflowFactory;
    }

    public IUdaWorkflowCollection LoadDataflows(IReadOnlyDictionary<string, object> hiidProperties)
    {
        var effectDataflows = transformationModelProvider.GetEffectsDataFlows(hiidProperties);
        if (effectDataflows is null)
        {
            return new UdaWorkflowCollection();
        }

        // Select is deferred, so CreateDataflowWorkflow runs only when the collection enumerates
        // the sequence, and any exception it throws surfaces at that point.
        var dataflowUdaWorkflows = effectDataflows.Select(
            (dataflowUdaXml) =>
            {
                return udaWorkflowFactory.CreateDataflowWorkflow(dataflowUdaXml);
            });

        return new UdaWorkflowCollection(dataflowUdaWorkflows);
    }

    public IUdaWorkflowCollection LoadWorkers(IReadOnlyDictionary<string, object> hiidProperties)
    {
        // Create the effects worker
        var effectsWorkers = transformationModelProvider.GetEffectsWorkers(hiidProperties);
        if (effectsWorkers is null)
        {
            return new UdaWorkflowCollection();
        }

        // Workers become function workflows rather than dataflow workflows; their creation is
        // deferred in the same way.
        var effectWorkerUdaWorkflows = effectsWorkers.Select(
            (effectsWorkerUdaXml) =>
            {
                return udaWorkflowFactory.CreateFunctionWorkflow(effectsWorkerUdaXml);
            });

        return new UdaWorkflowCollection(effectWorkerUdaWorkflows);
    }
}
