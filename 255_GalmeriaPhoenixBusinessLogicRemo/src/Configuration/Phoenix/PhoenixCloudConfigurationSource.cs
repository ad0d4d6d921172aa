/*
 * Supplies cloud versioning configuration by reading the VersionConfiguration document of the
 * RemoteAssistanceManager component and deserializing it from XML into
 * RemoteAssistanceCloudVersioningConfiguration. The work is synchronous and only wrapped in a
 * completed task. A missing document or a failed deserialization therefore throws from the call
 * itself, not from the awaited task. The component configuration is resolved lazily on the first
 * call.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Phoenix
{
    [Export(typeof(IVersionConfigurationSource), IsSingleton = true)]
    public class PhoenixCloudConfigurationSource : IVersionConfigurationSource
    {
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        [ImportingConstructor]
        public PhoenixCloudConfigurationSource(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration ?? throw new ArgumentNullException(nameof(componentConfiguration));
        }

        public Task<RemoteAssistanceCloudVersioningConfiguration> GetVersionConfiguration()
        {
            return Task.FromResult(
                Serialization.FromXml<RemoteAssistanceCloudVersioningConfiguration>(
                    componentConfiguration.Value
                        .GetConfigurationDocument("RemoteAssistanceManager", "VersionConfiguration").CreateReader()));
        }
    }
}
