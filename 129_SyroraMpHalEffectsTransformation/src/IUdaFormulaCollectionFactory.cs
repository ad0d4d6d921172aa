/*
 * Declares loading the UDA dataflow and worker workflow collections for a hiidProperties
 * dictionary; UdaFormulaCollectionFactory implements both methods.
 */
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.EffectsTransformationEngine;
internal interface IUdaFormulaCollectionFactory
{
    IUdaWorkflowCollection LoadDataflows(IReadOnlyDictionary<string, object> hiidProperties);
    IUdaWorkflowCollection LoadWorkers(IReadOnlyDictionary<string, object> hiidProperties);
}
