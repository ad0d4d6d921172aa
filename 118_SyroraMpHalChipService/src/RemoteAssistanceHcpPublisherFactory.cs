/*
 * Builds a new publisher on every Create call. Each instance gets the same executer selector and
 * optional logger provider, so the publishers share package routing but each keeps its own event
 * subscribers.
 */
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService;

internal class RemoteAssistanceHcpPublisherFactory : IRemoteAssistanceHcpPublisherFactory
{
    private readonly IFunctionExecuterSelector<IRemoteAssistanceHcpPublisher> selector;
    private readonly ILoggerProvider? loggerProvider;

    /// <summary>
    /// When loggerProvider is left null, the publishers built here have no logger and skip scoped
    /// logging.
    /// </summary>
    public RemoteAssistanceHcpPublisherFactory(IFunctionExecuterSelector<IRemoteAssistanceHcpPublisher> selector,
        ILoggerProvider? loggerProvider = null)
    {
        this.selector = selector;
        this.loggerProvider = loggerProvider;
    }

    public IRemoteAssistanceHcpPublisher Create()
    {
        return new RemoteAssistanceHcpPublisher(selector, loggerProvider);
    }
}
