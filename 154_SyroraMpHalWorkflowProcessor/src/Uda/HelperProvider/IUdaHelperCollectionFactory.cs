using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.WorkflowProcessor.Uda.HelperProvider;

/// <summary>
/// Interface for UDA Helper Collection Factory implementations.
/// Factories create UdaWorkflowCollection instances from HIID properties.
/// </summary>
internal interface IUdaHelperCollectionFactory
{
    /// <summary>
    /// Creates a <see cref="UdaWorkflowCollection"/>. Loads all Uda dlls and scans for <see cref="UdaHelperAttribute"/>.
    /// </summary>
    /// <param name="hiidProperties">The HIID properties.</param>
    /// <returns><see cref="UdaWorkflowCollection"/></returns>
    IUdaWorkflowCollection LoadFunctions(IReadOnlyDictionary<string, object>? hiidProperties);
}
