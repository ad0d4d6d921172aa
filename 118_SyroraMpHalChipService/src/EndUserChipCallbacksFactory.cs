/*
 * Creates EndUserChipCallbacks for a given transport and channel selector. Each one gets the
 * logger provider supplied at construction; when that provider is null, the callbacks log nothing.
 */
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Factory to create EndUserChipCallbacks
/// </summary>
public class EndUserChipCallbacksFactory : IEndUserChipCallbacksFactory
{
    private readonly ILoggerProvider? loggerProvider;

    public EndUserChipCallbacksFactory(ILoggerProvider? loggerProvider)
    {
        this.loggerProvider = loggerProvider;
    }

    /// <inheritdoc />
    public IChipCallbacks Create(IRemoteAssistanceTransport transport, ChannelSelector channelSelector)
    {
        return new EndUserChipCallbacks(transport, channelSelector, loggerProvider);
    }
}
