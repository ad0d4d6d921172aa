/*
 * Builds an end-user transport from a medium session, session state, transport and channel
 * selector.
 */
namespace Syrora.MpHal.ChipService;

internal interface IRemoteAssistanceEndUserTransportFactory
{
    IRemoteAssistanceEndUserTransport Create(IMediumSession mediumSession,
        ISessionState sessionState,
        IRemoteAssistanceTransport transport,
        ChannelSelector channelSelector);
}
