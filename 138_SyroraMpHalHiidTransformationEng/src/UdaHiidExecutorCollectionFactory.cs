using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.HiidTransformationEngine;

/// <summary>
/// Holds the model provider and workflow factory only; no members use them yet.
/// </summary>
internal class UdaHiidExecutorCollectionFactory : IUdaHiidExecutorCollectionFactory
{
    private readonly IHiidModelProvider hiidModelProvider;
    private readonly IUdaWorkflowFactory udaHiidExecutorFactory;
    public UdaHiidExecutorCollectionFactory(IHiidModelProvider hiidModelProvider, IUdaWorkflowFactory udaHiidExecutorFactory)
    {
        this.hiidModelProvider = hiidModelProvider;
        this.udaHiidExecutorFactory = udaHiidExecutorFactory;
    }
}
