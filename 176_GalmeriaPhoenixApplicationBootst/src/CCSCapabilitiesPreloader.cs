/*
 * Registers the client's capabilities with the capabilities service, together with a default
 * country. The country comes from the globalization support resolved through the service locator.
 * It can be null when no locator is set or nothing resolves, and that null is still passed on.
 * Three capabilities are registered only when remote assistance is available. The other three are
 * always registered, two of them carrying an Environment parameter read from the application
 * settings.
 */
using System.Configuration;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig.Core;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using System;
using System.Windows;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// The CCS capabilities preloader.
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.Application.ApplicationCore.ICCSCapabilitiesPreloader" />
    [Export(typeof(ICCSCapabilitiesPreloader), IsSingleton = true)]
    public sealed class CCSCapabilitiesPreloader : ICCSCapabilitiesPreloader, ILoggable
    {
        private readonly ICapabilitiesService capabilitiesService;
        private readonly IRemoteAssistanceManager remoteAssistanceManager;
        private readonly Lazy<ILogging<CCSCapabilitiesPreloader>> logging;

        /// <summary>
        /// Null when no logger was injected; otherwise the lazy logger is created on first access.
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CCSCapabilitiesPreloader"/> class.
        /// </summary>
        /// <param name="capabilitiesService">The capabilities service.</param>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public CCSCapabilitiesPreloader(
            ICapabilitiesService capabilitiesService,
            IRemoteAssistanceManager remoteAssistanceManager,
            [Instance(IsOptional = true)] Lazy<ILogging<CCSCapabilitiesPreloader>> logging = null)
        {
            this.capabilitiesService = capabilitiesService;
            this.remoteAssistanceManager = remoteAssistanceManager;
            this.logging = logging;
        }

        /// <inheritdoc />
        public void PreloadCCSCapabilities()
        {
            // Each null-conditional step yields null if the locator, the resolved service or the
            // region is missing, so SetDefaultCountry may receive null.
            capabilitiesService.SetDefaultCountry(ServiceLocator.Current?.TryResolve<BusinessTierFacade.IGlobalizationSupport>()?.GetSystemRegion());

            // Identity, remote assistance and consent are registered only as a group and only when
            // remote assistance is available.
            if (remoteAssistanceManager.IsRemoteAssistanceAvailable())
            {
                capabilitiesService.RegisterCapability(id: "identity", new Version(3, 0));
                capabilitiesService.RegisterCapability(id: "remoteassistance", new Version(3, 0));
                capabilitiesService.RegisterCapability(id: "consent", new Version(2, 0));
            }

            capabilitiesService.RegisterCapability(id: "coredumplogging", new Version(1, 0));

            // 'DfuEnvironment' is the application setting in App.Config
            var dfuEnvironment = ConfigurationManager.AppSettings["DfuEnvironment"] ?? string.Empty;
            capabilitiesService.RegisterCapability(
                id: "esoftwareupdateservice",
                new Version(1, 0),
                parameters: new { Environment = dfuEnvironment });

            // A missing PCSEnvironment setting falls back to "prod", whereas a missing
            // DfuEnvironment setting above falls back to an empty string.
            var pcsEnvironment = ConfigurationManager.AppSettings["PCSEnvironment"] ?? "prod";
            capabilitiesService.RegisterCapability(
                id: "ProductConfigurationService",
                new Version(1, 0),
                parameters: new { Environment = pcsEnvironment });
        }
    }
}
