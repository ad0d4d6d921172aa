using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.DataDriven.Analytics.Config
{
    /// <summary>
    /// Where and for which application events are recorded: installation ids (anonymous and,
    /// when consented, personal), application and market, the cache directory with its size
    /// limit and compression, and the whitelist of event names and versions (empty: all).
    /// </summary>
    public class AnalyticsConfiguration
    {
        public AnalyticsConfiguration(
            (Guid anonymousId, Guid? personalId) applicationInstallationIds,
            string applicationName,
            string applicationVersion,
            string applicationPlatform,
            string brandId,
            string marketId,
            string filesDirectory,
            int maxTotalFileSizeInMiB,
            bool enableCompression,
            IEnumerable<(string eventName, Version eventVersion)> eventWhitelist)
        {
            ApplicationInstallationIds = applicationInstallationIds;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            ApplicationPlatform = applicationPlatform;
            BrandId = brandId;
            MarketId = marketId;
            FilesDirectory = filesDirectory;
            MaxTotalFileSizeInMiB = maxTotalFileSizeInMiB;
            EnableCompression = enableCompression;
            EventWhitelist = (eventWhitelist ?? Enumerable.Empty<(string, Version)>()).ToList();
        }

        public (Guid anonymousId, Guid? personalId) ApplicationInstallationIds { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }

        public string ApplicationPlatform { get; }

        public string BrandId { get; }

        public string MarketId { get; }

        public string FilesDirectory { get; }

        public int MaxTotalFileSizeInMiB { get; }

        public bool EnableCompression { get; }

        public IEnumerable<(string eventName, Version eventVersion)> EventWhitelist { get; }
    }

    /// <summary>Settings of the analytics service the application is registered with.</summary>
    public interface ISettingsProvider
    {
        string LogLevel { get; }

        string TestIdentifier { get; }

        string InstrumentationKey { get; }

        string MetadataEndpointAuthorizationToken { get; }

        string MetadataEnvironment { get; }

        string MetadataEndpoint { get; }

        bool IsDebugModeEnabled { get; }
    }
}
