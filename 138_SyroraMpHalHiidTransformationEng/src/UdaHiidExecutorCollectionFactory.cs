using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel.Uda;

namespace Syrora.MpHal.HiidTransformationEngine;

/// <summary>
/// Builds the reader and writer function workflows of a HIID version from the model provider.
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

    /// <summary>
    /// As with the mappings, a platform target of zero or below selects the readers that are not tied to a platform.
    /// </summary>
    public IUdaWorkflowCollection LoadReaders(Version hiidVersion, int platformTargetUid)
        => this.CreateCollection(platformTargetUid > 0
            ? this.hiidModelProvider.GetHiidReaders(hiidVersion, platformTargetUid)
            : this.hiidModelProvider.GetHiidReaders(hiidVersion));

    public IUdaWorkflowCollection LoadWriters(Version hiidVersion, int platformTargetUid)
        => this.CreateCollection(platformTargetUid > 0
            ? this.hiidModelProvider.GetHiidWriters(hiidVersion, platformTargetUid)
            : this.hiidModelProvider.GetHiidWriters(hiidVersion));

    private IUdaWorkflowCollection CreateCollection(System.Xml.Linq.XElement[] functions)
    {
        if (functions is null)
        {
            return new UdaWorkflowCollection();
        }

        return new UdaWorkflowCollection(functions.Select(node => this.udaHiidExecutorFactory.CreateFunctionWorkflow(node)));
    }
}
