/*
 * Supplies PCS connection settings from two sources: the base URL and reader secret come from a
 * capability fetched through the capability service for the environment named in app settings,
 * while client id, client version, branch tag and update level are read from an XML resource
 * embedded in this assembly. Each value is fetched lazily on first access and kept in a field, and
 * a successful capability is reused for later calls.
 */
using System;
using System.Configuration;
using System.Xml.Linq;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
// using Galmeria.Phoenix.Application.ApplicationCore.Augmentations;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.Application.Composition
{

    [Export(typeof(IPcsConfigurationProvider), IsSingleton = true)]
    public class FittingSoftwarePcsConfigurationProvider : IPcsConfigurationProvider
    {
        private readonly ICapabilitiesService capabilitiesService;
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;
        /// <summary>
        /// Stays null when no logger factory was injected, which is why every log call uses ?.
        /// </summary>
        private ILogger Logger => logger ?? (logger = loggerFactory?.CreateLogger<FittingSoftwarePcsConfigurationProvider>());
        private XElement pcsConfiguration;
        /// <summary>
        /// Loaded once, on first read of any of the four XML-backed properties below; the embedded
        /// resource must be present for the load to succeed.
        /// </summary>
        private XElement PcsConfiguration => pcsConfiguration ??
                                             (pcsConfiguration = XElement.Load(typeof(FittingSoftwarePcsConfigurationProvider).Assembly.GetManifestResourceStream(
                                                                                   "Galmeria.Phoenix.Application.Composition.PcsConfiguration.xml")));

        public FittingSoftwarePcsConfigurationProvider(ICapabilitiesService capabilitiesService, [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            this.capabilitiesService = capabilitiesService;
        }

        /// <summary>
        /// Falls back to "prod" when the PCSEnvironment app setting is absent.
        /// </summary>
        private string PcsEnvironmentToUse => ConfigurationManager.AppSettings["PCSEnvironment"] ?? "prod";

        private PcsCapability pcsCapabilityCache;

        public PcsCapability GetPcsCapability()
        {
            if (pcsCapabilityCache == null)
            {
                // Blocks the calling thread until the asynchronous capability request completes.
                var capabilityResponse = capabilitiesService.GetCapability<PcsCapability>(PcsCapability.CapabilityName, (this.PcsEnvironmentToUse))
                                                            .GetAwaiter().GetResult();

                // An error result returns null without filling the cache, so the next call asks
                // the service again.
                if (capabilityResponse?.Result == ServiceResult.Error)
                {
                    Logger?.LogWarning("PCS> Unable to load capability from CCS - skipping PCS background check");
                    Logger?.LogDebug($"Exception returned from capability service - Message: {capabilityResponse.AssociatedException?.Message}" +
                                     $"\nCallstack: {capabilityResponse?.AssociatedException?.StackTrace}");
                    return null;
                }

                // A null response or null data also leaves the cache empty, so only a non-null
                // capability stops later requests.
                pcsCapabilityCache = capabilityResponse?.ResponseData;
            }

            return this.pcsCapabilityCache;
        }

        private Uri baseUri;

        public Uri BaseUrl
        {
            get
            {
                // If the capability is unavailable or its baseUrl is empty, this returns null and
                // retries on the next read; an unparsable URL makes the Uri constructor throw.
                if (baseUri == null)
                {
                    var urlString = GetPcsCapability()?.baseUrl;
                    if (!string.IsNullOrEmpty(urlString))
                    {
                        baseUri = new Uri(urlString);
                    }
                }

                return baseUri;
            }
        }

        private string readerSecret;

        public string ReaderSecret
        {
            get
            {
                // Asks for the capability again whenever the stored value is null or empty.
                if (string.IsNullOrEmpty(this.readerSecret))
                {
                    this.readerSecret = GetPcsCapability()?.clientSecret;
                }

                return this.readerSecret;
            }
        }

        private string clientId;

        /// <summary>
        /// A missing element yields null, which is not kept, so the element is looked up again on
        /// each read; the same holds for the three properties below.
        /// </summary>
        public string ClientId => clientId ?? (clientId = PcsConfiguration.Element("clientId")?.Value);

        private string clientVersion;

        public string ClientVersion => clientVersion ?? (clientVersion = PcsConfiguration.Element("clientVersion")?.Value);
        private string branchTag;

        public string ConfigurationBranchTag => branchTag ?? (branchTag = PcsConfiguration.Element("branchTag")?.Value);
        private string updateLevel;

        public string ConfigurationUpdateLevel => updateLevel ?? (updateLevel = PcsConfiguration.Element("updateLevel")?.Value);
    }
}
