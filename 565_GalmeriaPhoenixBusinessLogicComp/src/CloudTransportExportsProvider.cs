using DryIoc;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;
using Galmeria.RemoteAssistance.CloudTransport;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Galmeria.RemoteAssistance.IdentityClient;
using Galmeria.RemoteAssistance.IdentityClient.Identity;
using Galmeria.RemoteAssistance.IdentityClient.Platforms.Windows;
using Galmeria.RemoteAssistance.IdentityClientInterface;
using ILogger = GALMERIA.RemoteAssistance.Common.ILogger;

namespace Galmeria.Phoenix.BusinessLogic.Composition
{
    /// <summary>
    /// Registers the remote-assistance cloud transport the business logic's remote-assistance manager and the HAL's
    /// cloud proxy import; it logs through the transport logger the business logic exports. Also the identity client
    /// (157) the remote-assistance manager signs the fitter in with, over the business logic's cloud session
    /// configuration and reset-password delegate; its window parts (sign-in window owner, browser-session logout) are
    /// Windows-only.
    /// </summary>
    public sealed class CloudTransportExportsProvider : IRegisterExports<IRegistrator>
    {
        /// <inheritdoc />
        public void RegisterExports(IRegistrator registrator)
        {
            registrator.Register(typeof(IRemoteAssistanceCloudTransport),
                DelegateFactory.Of(r => new RemoteAssistanceCloudTransportImplementation((ILogger)r.Resolve(typeof(ILogger), null, IfUnresolved.Throw)), Reuse.Singleton));
            registrator.Register(typeof(IB2CIdentityProviderFactory),
                DelegateFactory.Of(r => new B2CIdentityProviderFactory(new Lazy<IWindowToPlatformParametersAdapter>(() => new WindowToPlatformParametersAdapter()),
                    (IRemoteAssistanceCloudSessionConfiguration)r.Resolve(typeof(IRemoteAssistanceCloudSessionConfiguration), null, IfUnresolved.Throw)), Reuse.Singleton));
            registrator.Register(typeof(IIdentityProvider),
                DelegateFactory.Of(r => new ExposedIdentityProvider(
                    (ILogger)r.Resolve(typeof(ILogger), null, IfUnresolved.Throw),
                    (IB2CIdentityProviderFactory)r.Resolve(typeof(IB2CIdentityProviderFactory), null, IfUnresolved.Throw),
                    r.ResolveMany(typeof(IRemoteAssistanceCloudSessionLogOnCallbacks)).Select(c => new Lazy<IRemoteAssistanceCloudSessionLogOnCallbacks>(() => (IRemoteAssistanceCloudSessionLogOnCallbacks)c)).ToList(),
                    (IRemoteAssistanceCloudSessionConfiguration)r.Resolve(typeof(IRemoteAssistanceCloudSessionConfiguration), null, IfUnresolved.Throw),
                    OperatingSystem.IsWindows() ? new WindowsLogoutHelper() : null,
                    (IResetPasswordDelegate)r.Resolve(typeof(IResetPasswordDelegate), null, IfUnresolved.ReturnDefault)), Reuse.Singleton));
            registrator.Register(typeof(IIdentityManagement),
                DelegateFactory.Of(r => new IdentityManagement(
                    new Lazy<IIdentityProvider>(() => (IIdentityProvider)r.Resolve(typeof(IIdentityProvider), null, IfUnresolved.Throw)),
                    new Lazy<IB2CIdentityProviderFactory>(() => (IB2CIdentityProviderFactory)r.Resolve(typeof(IB2CIdentityProviderFactory), null, IfUnresolved.Throw))), Reuse.Singleton));
        }
    }
}
