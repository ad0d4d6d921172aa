/*
 * Contract for checking whether a tinnitus acknowledgement is needed and for recording it.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Acknowledgements;

public interface IRemoteAssistanceTinnitusAcknowledgement
{
    bool SetIsTinnitusAcknowledgeNeeded { get; }

    void Acknowledge();
}
