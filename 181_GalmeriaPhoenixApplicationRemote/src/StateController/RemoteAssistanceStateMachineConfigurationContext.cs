/*
 * Gives the remote-assistance state configurations access to the services their transitions need.
 * Each service is exposed through a property or method that resolves the injected dependency only
 * on first use. The constructor only stores or wraps the Lazy values, so creating the context
 * creates none of the services. Configurations get this context in Configure and read it inside
 * their transition lambdas, so each service is resolved when a trigger first fires, not when the
 * state machine is built.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.Acknowledgements;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Application.RemoteAssistance.InstallationId;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController
{
    public class RemoteAssistanceStateMachineConfigurationContext
    {
        /// <summary>
        /// Kept as Lazy and read through Value in the members below, so each service is created on
        /// first use and then reused.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider;
        private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;
        private readonly Lazy<IRemoteAssistanceTinnitusAcknowledgement> remoteAssistanceTinnitusAcknowledgement;
        private readonly Lazy<ICapabilitiesService> capabilitiesService;
        private readonly Lazy<IDataLocationFeatureToggle> dataLocationFeatureToggle;
        /// <summary>
        /// Built in the constructor from the application configuration, so the IAppConfiguration
        /// itself is not kept.
        /// </summary>
        private readonly Lazy<string> brandName;
        private readonly Lazy<string> installationId;

        /// <summary>
        /// Reads the provider on every access, so a session id that changes inside the provider is
        /// seen on the next read.
        /// </summary>
        public string FittingSessionId => remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId;
        public IRemoteAssistanceManager RemoteAssistanceManager => remoteAssistanceManager.Value;

        /// <summary>
        /// Reads the acknowledgement service's SetIsTinnitusAcknowledgeNeeded flag on each access;
        /// nothing is cached here.
        /// </summary>
        public bool IsTinnitusAcknowledgeNeeded => remoteAssistanceTinnitusAcknowledgement.Value.SetIsTinnitusAcknowledgeNeeded;

        public void SetTinnitusAcknowledge()
        {
            remoteAssistanceTinnitusAcknowledgement.Value.Acknowledge();
        }
        public void SetDefaultRegion(string region)
        {
            capabilitiesService.Value.SetDefaultRegion(region);
        }

        public string BrandName => brandName.Value;
        public string InstallationId => installationId.Value;

        /// <summary>
        /// Inverts the toggle, so it is true when IsEnabled returns false; IsEnabled is called
        /// again on every read.
        /// </summary>
        public bool IsDataLocationFeatureDisabled => !dataLocationFeatureToggle.Value.IsEnabled();

        /// <summary>
        /// Filled by the composition container; no Value is touched here, so a failing dependency
        /// only shows up when a member that needs it is first used.
        /// </summary>
        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public RemoteAssistanceStateMachineConfigurationContext(
            Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider,
            Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
            Lazy<IRemoteAssistanceTinnitusAcknowledgement> remoteAssistanceTinnitusAcknowledgement,
            Lazy<IAppConfiguration> appConfiguration,
            Lazy<IRemoteAssistanceInstallationIdProvider> remoteAssistanceInstallationIdProvider,
            Lazy<ICapabilitiesService> capabilitiesService,
            Lazy<IDataLocationFeatureToggle> dataLocationFeatureToggle)
        {
            this.remoteAssistanceFittingSessionIdProvider = remoteAssistanceFittingSessionIdProvider;
            this.remoteAssistanceManager = remoteAssistanceManager;
            this.remoteAssistanceTinnitusAcknowledgement = remoteAssistanceTinnitusAcknowledgement;
            this.capabilitiesService = capabilitiesService;
            this.dataLocationFeatureToggle = dataLocationFeatureToggle;
            // Because the outer Lazy caches its result, Customer is read once, on the first
            // BrandName access, and later changes are not seen.
            brandName = new Lazy<string>(() => appConfiguration.Value.Customer);
            // The id is fetched and turned into text once, on the first InstallationId access, and
            // that string is reused afterwards.
            installationId = new Lazy<string>(() => remoteAssistanceInstallationIdProvider.Value.GetInstallationId().ToString());
        }
    }
}
