/*
 * Builds chip callbacks from a remote-assistance transport and a channel selector.
 */
namespace Syrora.MpHal.ChipService;

public interface IEndUserChipCallbacksFactory
{
    IChipCallbacks Create(IRemoteAssistanceTransport transport, ChannelSelector channelSelector);
}
