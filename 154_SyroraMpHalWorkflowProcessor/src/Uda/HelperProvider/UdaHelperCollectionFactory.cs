/*
 * Builds a collection of helper workflows for a hiid property dictionary by turning each helper
 * returned by the action model provider into a function workflow. The method never hands back
 * null: a null helper list and any caught failure both give an empty collection.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel.Uda;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;

internal class UdaHelperCollectionFactory(
    ILogger<UdaHelperCollectionFactory> logger, 
    IActionModelProvider actionModelProvider, 
    IUdaWorkflowFactory udaWorkflowFactory) : IUdaHelperCollectionFactory
{
    public IUdaWorkflowCollection LoadFunctions(IReadOnlyDictionary<string, object> hiidProperties)
    {
        try
        {
            var udaFunctions = actionModelProvider.GetActionHelpers(hiidProperties);
            // A null helper list counts as "no helpers", not as an error.
            if (udaFunctions == null)
            {
                return new UdaWorkflowCollection();
            }
            // Select is lazy, so CreateFunctionWorkflow runs only when UdaWorkflowCollection
            // enumerates the sequence. The catch below covers that work only if the enumeration
            // happens inside the constructor.
            var workflows = udaFunctions.Select(helperUdaXml => udaWorkflowFactory.CreateFunctionWorkflow(helperUdaXml));
            return new UdaWorkflowCollection(workflows);
        }
        catch (Exception e)
        {
            // The failure is logged as a warning and swallowed, so callers see an empty collection
            // rather than an exception.
            logger?.Warn("Failed to load action helpers", e, nameof(LoadFunctions));
            return new UdaWorkflowCollection();
        }
    }
}
