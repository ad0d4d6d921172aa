/*
 * Holds the settings passed to IApplicationUsageLogging.Initialize: installation identifiers,
 * application and market metadata, local file storage limits, compression and the event whitelist.
 * The constructor copies each argument into a get-only property with no checks. The properties
 * cannot be reassigned, but whoever holds the whitelist list can still change its contents.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    public class AnalyticsConfiguration
    {
        public AnalyticsConfiguration(
            Guid anonymousEventsApplicationInstallationId,
            Guid? personalEventsApplicationInstallationId,
            string applicationName,
            string applicationVersion,
            string applicationPlatform,
            string brandId,
            string marketId,
            string filesDirectory,
            int maxTotalFileSizeInMiB,
            bool enableCompression,
            List<(string, Version)> eventWhitelist)
        {
            AnonymousApplicationInstallationId = anonymousEventsApplicationInstallationId;
            // The personal id may be null and is stored as given; there is no fallback to the
            // anonymous id.
            PersonalApplicationInstallationId = personalEventsApplicationInstallationId;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
            ApplicationPlatform = applicationPlatform;
            BrandId = brandId;
            MarketId = marketId;
            FilesDirectory = filesDirectory;
            // No range check is made, so zero or negative sizes are stored unchanged.
            MaxTotalFileSizeInMiB = maxTotalFileSizeInMiB;
            EnableCompression = enableCompression;
            EventWhitelist = eventWhitelist;
        }

        public Guid AnonymousApplicationInstallationId { get; }

        public Guid? PersonalApplicationInstallationId { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }

        public string ApplicationPlatform { get; }

        public string BrandId { get; }

        public string MarketId { get; }

        public string FilesDirectory { get; }

        public int MaxTotalFileSizeInMiB { get; }

        public bool EnableCompression { get; }

        /// <summary>
        /// Each entry pairs an event type's full name with a version, the same shape
        /// GodzillaEventListProvider yields, for example ApplicationPerformanceEvent with 1.1.0.
        /// </summary>
        public List<(string, Version)> EventWhitelist { get; }
    }
}
