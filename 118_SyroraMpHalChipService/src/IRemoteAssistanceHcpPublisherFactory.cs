/*
 * Creates a remote-assistance HCP publisher from no inputs.
 */
namespace Syrora.MpHal.ChipService;

public interface IRemoteAssistanceHcpPublisherFactory
{
    IRemoteAssistanceHcpPublisher Create();
}
