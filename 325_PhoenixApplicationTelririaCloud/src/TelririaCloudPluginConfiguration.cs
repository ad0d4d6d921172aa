using DryIoc;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSession;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Phoenix.Application.TelririaCloud
{
    /// <summary>
    /// The brand's remote-assistance cloud: one cloud session client serves as the session the
    /// remote-assistance manager connects with and as the cloud configuration it asks for a
    /// session's video call. Where the cloud is comes from the capability service the program's
    /// setting names.
    /// </summary>
    [PluginConfiguration]
    public sealed class TelririaCloudPluginConfiguration
    {
        public TelririaCloudPluginConfiguration(IRegistrator registrator)
        {
            registrator.RegisterMany(
                new[] { typeof(IRemoteAssistanceCloudSession), typeof(IRemoteAssistanceCloudConfiguration) },
                typeof(RemoteAssistanceCloudSessionImplementation),
                Reuse.Singleton);
        }
    }
}
