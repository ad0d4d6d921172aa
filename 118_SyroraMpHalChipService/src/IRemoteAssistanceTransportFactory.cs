/*
 * Creates a transport for a remote-assistance id and a participant mode.
 */
namespace Syrora.MpHal.ChipService;

public interface IRemoteAssistanceTransportFactory
{
    IRemoteAssistanceTransport Create(string remoteAssistanceId, ParticipantMode participantMode);
}
