using DryIoc;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.RemoteAssistance.CloudTransport;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using ILogger = GALMERIA.RemoteAssistance.Common.ILogger;

namespace Galmeria.Phoenix.BusinessLogic.Composition
{
    /// <summary>
    /// Registers the remote-assistance cloud transport the business logic's remote-assistance manager and the HAL's
    /// cloud proxy import; it logs through the transport logger the business logic exports.
    /// </summary>
    public sealed class CloudTransportExportsProvider : IRegisterExports<IRegistrator>
    {
        /// <inheritdoc />
        public void RegisterExports(IRegistrator registrator)
        {
            registrator.Register(typeof(IRemoteAssistanceCloudTransport),
                DelegateFactory.Of(r => new RemoteAssistanceCloudTransportImplementation((ILogger)r.Resolve(typeof(ILogger), null, IfUnresolved.Throw)), Reuse.Singleton));
        }
    }
}
