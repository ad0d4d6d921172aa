/*
 * Fetches the identity, consent and remote assistance capability records one after another through
 * the capabilities service and packs them into one CapabilitiesConfiguration. The remote
 * assistance request can carry a cloudEnvironment parameter taken from the
 * CcsCloudEnvironmentOverride application setting. DownloadCapability turns any non-success
 * response into a CapabilityGetterException. GetConfiguration catches every exception, logs its
 * message and rethrows it wrapped in a CapabilityGetterException, so callers only need to handle
 * that one type. Both services are held as Lazy values and are resolved on first use.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Http;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Ccs
{
    [Export(typeof(ICloudConfigurationSource), IsSingleton = true)]
    public class CapabilityGetter : ICloudConfigurationSource, ILoggable
    {
        private const string IdentityCapabilityName = "identity";
        private const string ConsentCapabilityName = "consent";
        private const string RaCapabilityName = "remoteassistance";
        private readonly Lazy<ICapabilitiesService> capabilitiesService;
        private readonly Lazy<IPhoenixApplicationSettings> appConfiguration;
        public ILogging Logging { get; }

        [ImportingConstructor]
        public CapabilityGetter(Lazy<ICapabilitiesService> capabilitiesService, Lazy<IPhoenixApplicationSettings> appConfiguration, [Instance(IsOptional = true)] ILogging<CapabilityGetter> logger = null)
        {
            // Both Lazy wrappers must be non-null, but their values are only created inside
            // GetConfiguration.
            this.capabilitiesService = capabilitiesService ?? throw new ArgumentNullException(nameof(capabilitiesService));
            this.appConfiguration = appConfiguration ?? throw new ArgumentNullException(nameof(appConfiguration));
            Logging = logger;
        }

        /// <exception cref="CapabilityGetterException"></exception>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Catch for logging purpose")]
        public async Task<CapabilitiesConfiguration> GetConfiguration()
        {
            try
            {
                // The awaits run in sequence, so a failed identity download stops the method
                // before consent or remote assistance is requested.
                var identity = await this.DownloadCapability<IdentityCapabilityData>(IdentityCapabilityName);
                var consent = await this.DownloadCapability<ConsentCapabilityData>(ConsentCapabilityName);
                var remoteAssistanceCloudEnvironmentOverride = appConfiguration.Value.LookupValue("CcsCloudEnvironmentOverride");
                // The value stays null when the setting is null or empty, which matches
                // DownloadCapability's default. Otherwise it is an anonymous object with one
                // cloudEnvironment property, passed as the additional parameters.
                var remoteAssistanceCloudEnvironment = string.IsNullOrEmpty(remoteAssistanceCloudEnvironmentOverride) ? null : new { cloudEnvironment = remoteAssistanceCloudEnvironmentOverride };
                var remote = await this.DownloadCapability<RemoteAssistanceCapabilityData>(RaCapabilityName, remoteAssistanceCloudEnvironment);

                return new CapabilitiesConfiguration
                {
                    Identity = identity,
                    RemoteAssistance = remote,
                    Consent = consent
                };
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here. The full exception travels on as the
                // inner exception below.
                this.Log().Debug("Ccs get configuration failed. " + ex.Message);
                // Exceptions already thrown by DownloadCapability are wrapped a second time, so
                // the HTTP details are found in InnerException.
                throw new CapabilityGetterException("Failed", ex);
            }
        }

        /// <summary>
        /// ResponseData is returned only when Result is Success. Any other result logs the
        /// capability name, error message and status code, and then throws.
        /// </summary>
        private async Task<T> DownloadCapability<T>(string capabilityName, object additionalParameters = null) where T : class
        {
            var capabilityResponse = await capabilitiesService.Value.GetCapability<T>(capabilityName, additionalParameters);

            if (capabilityResponse.Result == ServiceResult.Success)
            {
                return capabilityResponse.ResponseData;
            }

            this.Log().Debug($"Download of capability for remote assistance failed: {capabilityName}. Error: {capabilityResponse.ErrorMessage}, http code: {capabilityResponse.ResponseStatusCode}");
            // add additional info on the exception, for support
            throw new CapabilityGetterException($"Http error code: {capabilityResponse.ResponseStatusCode}, {capabilityResponse.ErrorMessage}");
        }
    }
}
