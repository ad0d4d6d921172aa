/*
 * Decides whether core dumps should be read from a connected instrument and fetches them through
 * the core dump facade. UpdateCoreDumpStatusAsync runs its checks in a fixed order: capability,
 * medium, preferences, then device metadata. It returns a Disabled status with a reason, a copy of
 * the previous status when nothing new is on the device, or a NotReadingCores status with fresh
 * instrument info. ReadNewCoreDumpsAsync loads metadata and then only the dumps newer than a given
 * id. Both flows report an id inconsistency flagged in the metadata as a warning and as suspicious
 * behaviour.
 */
namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.BusinessLogic.CoreDump;
    using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ICoreDumpLoggingReader), IsSingleton = true)]
    public class CoreDumpLoggingReader : ICoreDumpLoggingReader, ILoggable
    {
        private readonly ICoreDumpLoggingFacade coreDumpLoggingFacade;
        private readonly Syrora.MpConfig.IQueryHardwareAbstractionModel queryHardwareAbstractionModel;
        private readonly ICoreDumpLoggingCapabilityWrapper coreDumpLoggingCapability;
        private readonly IApplicationUsageLogging applicationUsageLogging;

        [ImportingConstructor]
        public CoreDumpLoggingReader(
            ICoreDumpLoggingFacade coreDumpLoggingFacade,
            Syrora.MpConfig.IQueryHardwareAbstractionModel queryHardwareAbstractionModel,
            ICoreDumpLoggingCapabilityWrapper coreDumpLoggingCapability,
            IApplicationUsageLogging applicationUsageLogging,
            [Instance(IsOptional = true)] ILogging<CoreDumpLoggingReader> logging = null)
        {
            this.coreDumpLoggingFacade = coreDumpLoggingFacade ?? throw new ArgumentNullException(nameof(coreDumpLoggingFacade));
            this.queryHardwareAbstractionModel = queryHardwareAbstractionModel ?? throw new ArgumentNullException(nameof(queryHardwareAbstractionModel));
            this.coreDumpLoggingCapability = coreDumpLoggingCapability ?? throw new ArgumentNullException(nameof(coreDumpLoggingCapability));
            // Unlike the other dependencies this one is not null-checked; it is only used through
            // a null-conditional call, so a null value just skips usage tracking.
            this.applicationUsageLogging = applicationUsageLogging;
            this.Logging = logging;
        }

        public ILogging Logging { get; }

        public async Task<CoreDumpReadingStatus> UpdateCoreDumpStatusAsync(
            CoreDumpReadingStatus previousCoreDumpFlowStatus,
            string mediumConnectionSessionId,
            string port,
            bool mediumSupportsCoreDumpQuerying,
            bool coreDumpReadingEnabledInPreferences,
            Version releasePackageVersion,
            string productModel,
            string serialNumber)
        {
            // The capability and the two flag checks come first, so the device is queried for
            // metadata only when an endpoint and key exist and reading is supported and enabled.
            if (!this.coreDumpLoggingCapability.CapabilityAvailable)
            {
                return new CoreDumpReadingStatus(
                    CoreDumpStatus.Disabled,
                    $"Capabilities Service failed to deliver endpoint for CoreDumpLogging.");
            }

            if (!mediumSupportsCoreDumpQuerying)
            {
                return new CoreDumpReadingStatus(CoreDumpStatus.Disabled, $"Instrument is connected via an unsupported medium.");
            }

            if (!coreDumpReadingEnabledInPreferences)
            {
                return new CoreDumpReadingStatus(CoreDumpStatus.Disabled, $"Data logging is disabled in preferences");
            }

            var dumpsInfo = await this.coreDumpLoggingFacade.GetCoreDumpMetadataAsync(mediumConnectionSessionId, port);

            // An instrument that reports no dump ids is treated as disabled rather than as having
            // nothing new.
            if (!dumpsInfo.IdsOfCoreDumps.Any())
            {
                return new CoreDumpReadingStatus(CoreDumpStatus.Disabled, $"No core dumps to read");
            }

            var latestCoreDumpIdFromHi = dumpsInfo.LatestCoreDumpId;

            // The same latest id for the same serial number means no new dump since the last
            // check. The previous status is handed back through Copy, and the inconsistency check
            // still runs, but without dump data.
            if (latestCoreDumpIdFromHi == previousCoreDumpFlowStatus?.CoreDumpInstrumentInfo?.IdOfLastCoreDumpOnHi &&
                serialNumber == previousCoreDumpFlowStatus.CoreDumpInstrumentInfo.SerialNumber)
            {
                TrackCoreDumpIdInconsistencyIfNeeded(dumpsInfo, coreDumps: null);
                return (CoreDumpReadingStatus)previousCoreDumpFlowStatus.Copy();
            }

            // The interface version is looked up only when a new latest id or a different
            // instrument was found.
            var hiidInterfaceVersion = this.queryHardwareAbstractionModel
                .GetHiidInterfaceVersion(productModel, releasePackageVersion);

            return new CoreDumpReadingStatus(
                CoreDumpStatus.NotReadingCores,
                new CoreDumpInstrumentInfo(
                    serialNumber,
                    latestCoreDumpIdFromHi,
                    hiidInterfaceVersion,
                    releasePackageVersion));
        }

        public Task<CoreDumpData> ReadAllCoreDumpsAsync(string connectionId, string port)
        {
            // Zero as the threshold keeps every positive id: for ids {3, 5, 7} all three are
            // requested.
            return this.ReadNewCoreDumpsAsync(connectionId, port, 0);
        }

        public async Task<CoreDumpData> ReadNewCoreDumpsAsync(string connectionId, string port, long lastIdKnownToCloud)
        {
            if (connectionId == null)
            {
                throw new ArgumentNullException(nameof(connectionId));
            }

            if (port == null)
            {
                throw new ArgumentNullException(nameof(port));
            }

            // Metadata must be read first because its id list decides which dumps are requested.
            var dumpsInfo = await this.coreDumpLoggingFacade.GetCoreDumpMetadataAsync(connectionId, port);

            // Only ids strictly above the threshold are fetched: with lastIdKnownToCloud 5 and ids
            // {3, 5, 7, 9}, only {7, 9} are requested, and an empty array is passed when nothing
            // is newer.
            var coreDumps = await this.coreDumpLoggingFacade.GetCoreDumpDataAsync(
                                connectionId,
                                port,
                                dumpsInfo.IdsOfCoreDumps.Where(i => i > lastIdKnownToCloud).ToArray());

            TrackCoreDumpIdInconsistencyIfNeeded(dumpsInfo, coreDumps);

            return coreDumps;
        }

        private void TrackCoreDumpIdInconsistencyIfNeeded(CoreDumpMetadata coreDumpInfo, CoreDumpData coreDumps)
        {
            // Nothing is logged or tracked unless the metadata itself flagged the inconsistency.
            if (!coreDumpInfo.CoreDumpIdInconsistencyDetected)
                return;
            // Values are wrapped in slashes so that empty or missing values still show up as "//"
            // in the tracked items.
            var logItems = new System.Collections.Generic.List<string>{ $"Latest coredump id /{coreDumpInfo.LatestCoreDumpIdFromHi}/",
                "All coredump ids /" + string.Join(";", coreDumpInfo.IdsOfCoreDumps) + "/" };

            // coreDumps is null when called from the status update, so instrument details are
            // added only after an actual read.
            if (coreDumps != null)
            {
                logItems.AddRange(ExtractBasicHiInfo(coreDumps.HiidPropertiesSerialized));
            }

            this.Log().Warn("COREDUMP ids inconsistency detected");
            // If usage logging was not supplied, only the warning above is emitted.
            this.applicationUsageLogging?.TrackSuspiciousApplicationBehaviour(
                SuspiciousApplicationBehaviourCategory.CompromisedApplicationIntegrity,
                SuspiciousApplicationBehaviourUseCase.ReadingHiDiagnosticsData,
                logItems);
        }

        private string[] ExtractBasicHiInfo(string json)
        {
            try
            {
                // Each SelectToken that finds no node yields null through the null-conditional
                // operator, which leaves an empty "//" entry instead of failing.
                var root = Newtonsoft.Json.Linq.JObject.Parse(json);

                return
                [
                    $"Release package version - /{root.SelectToken("$.HIIDConfiguration.HIID.PlatformVersionInfo.ReleasePackageVersion")?.ToObject<Version>()}/",
                    $"Primary app version - /{root.SelectToken("$.HIIDConfiguration.HIID.PlatformVersionInfo.PrimaryAppVersion")?.ToObject<Version>()}/",
                    $"HI generation - /{root.SelectToken("$.HIIDConfiguration.HIID.EIMGenericModelKey.HearingDeviceGeneration")?.ToObject<Version>()}/",
                    "Style - /" + root.SelectToken("$.HIIDConfiguration.HIID.EIMHardwarePlatformConfigurationKey.AudiologicalStyle")?.ToObject<string>() + "/",
                    "Generic model - /" + root.SelectToken("$.HIIDConfiguration.HIID.EIMGenericModelKey.GenericModel")?.ToObject<string>() + "/",
                    "Internal instrument model - /" + root.SelectToken("$.HIIDConfiguration.HIID.EIMProductModelKey.InternalInstrumentModel")?.ToObject<string>() + "/"
                ];
            }
            catch (Exception ex)
            {
                // Any parse or conversion failure collapses to this single item, so the caller
                // still tracks the inconsistency along with the error message.
                return new string[]{"Deserializing instrument info failed - /" + ex.Message + "/"};
            }
        }
    }
}
