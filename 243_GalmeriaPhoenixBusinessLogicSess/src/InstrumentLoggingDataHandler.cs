/*
 * Converts instrument data-logging records between live session state and persisted items, and
 * upgrades older stored formats to the current one. Create splits the session's memory sessions
 * into one persisted record per left/right pair, giving each side a fresh session id above any
 * already in use. SetToSession does the reverse, placing a loaded pair into the first empty slot
 * of the session. HandleVersion tells the loader which stored major versions it accepts and, when
 * asked, rewrites versions 0 to 3 into version 4 XML. The upgrades share the injected model and
 * selection engine to rebuild each side's instrument configuration.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Syrora.MpConfig;
    // using Syrora.MpConfig.Contracts;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Registered as a singleton for the IDataItemHandler contract, so one instance serves every
    /// DataLogging item.
    /// </summary>
    [Export(new[] { typeof(IDataItemHandler) }, IsSingleton = true)]
    internal sealed class InstrumentLoggingDataHandler : IDataItemHandler
    {
        // Builds branded instrument configurations from legacy keys or property dictionaries
        // during format upgrades.
        private readonly IQueryHipcModel hipcModel;
        // Used by the version 2 and 3 upgrades to repair acoustics on each side's stored
        // configuration.
        private readonly ISelectionEngine selectionEngine;

        public DataItemType SupportedDataType
        {
            get { return DataItemType.DataLogging; }
        }

        [ImportingConstructor]
        public InstrumentLoggingDataHandler(IQueryHipcModel hipcModel, ISelectionEngine selectionEngine)
        {
            this.hipcModel = hipcModel;
            this.selectionEngine = selectionEngine;
        }

        // Returns null when the session has no memory sessions, and an empty array when every
        // entry is null or has neither side.
        public PersistentData[] Create(SessionData sessionData)
        {
            if (sessionData.MemorySessions == null)
            {
                return null;
            }

            // Ids continue from the highest existing one, so new records cannot reuse an id
            // already in the session.
            int maxExistingId = GetMaxExistingId(sessionData);

            var upgradedMemorySessions = new List<PersistentData>();
            foreach (Sideable<MemorySession> memorySession in sessionData.MemorySessions)
            {
                if (memorySession?.Left == null && memorySession?.Right == null)
                {
                    // Skip empty memory sessions
                    continue;
                }

                // Left is numbered before Right; with a current maximum of 5, a pair with both
                // sides gets 6 and 7, and the next pair starts at 8.
                if (memorySession.Left != null)
                {
                    memorySession.Left.SessionId = ++maxExistingId;
                }

                if (memorySession.Right != null)
                {
                    memorySession.Right.SessionId = ++maxExistingId;
                }

                var dataToPersist = new InstrumentLoggingData
                {
                    FittingSoftwareVersion = sessionData.FittingSoftwareVersion,
                    MemorySessions = memorySession,
                };

                // Called after MemorySessions is set, before the record is collected for
                // persisting.
                dataToPersist.SetReleasePackageVersion();
                upgradedMemorySessions.Add(dataToPersist);
            }

            return upgradedMemorySessions?.ToArray();
        }

        public void SetToSession(PersistentData data, SessionData sessionData)
        {
            if (data == null || sessionData.MemorySessions == null)
            {
                return;
            }

            // Items of any other persisted type are ignored.
            var logData = data as InstrumentLoggingData;
            if (logData != null)
            {
                // The release package version is parsed before the pair is put back into the
                // session.
                logData.ParseReleasePackageVersion();
                // Loaded pairs fill the session array in order, each taking the first slot still
                // null.
                int index = Array.FindIndex(sessionData.MemorySessions, ms => ms == null);
                sessionData.MemorySessions[index] = logData.MemorySessions;
            }
        }

        // Returns true when the stored major version is 0 to 4; with performUpgrade false this
        // only checks support and leaves the data unchanged.
        public bool HandleVersion(DataItem dataItem, OfficePersister.XmlContentVersion versions, bool performUpgrade)
        {
            if (dataItem == null || dataItem.DataType != DataItemType.DataLogging)
            {
                return false;
            }

            switch (versions.XmlSrcMajorVersion)
            {
                case 0:
                case 1:
                    try
                    {
                        if (performUpgrade)
                        {
                            UpgradeFormatFromVersion0_1(dataItem, versions.XmlSrcMajorVersion);
                        }

                        return true;
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }

                case 2:
                    try
                    {
                        if (performUpgrade)
                        {
                            UpgradeFormatFromVersion2(dataItem);
                        }

                        return true;
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }

                case 3:
                    try
                    {
                        if (performUpgrade)
                        {
                            UpgradeFormatFromVersion3(dataItem);
                        }

                        return true;
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }

                // Version 4 is the format the upgrades write, so it is accepted as is.
                case 4:
                    return true;

                default:
                    return false;
            }
        }

        public LoadResult Validate(DataItem dataItem)
        {
            return new LoadResult
            {
                Result = ValidationResult.NoWarnings,
            };
        }

        private void UpgradeFormatFromVersion0_1(DataItem dataItem, int version)
        {
            // The raw XML is read as well because the old per-side instrument identifiers must be
            // taken from their original elements rather than from the deserialized object.
            var xml = XDocument.Parse(dataItem.Data);
            InstrumentLoggingData instrumentLoggingData = Utils.DeserializeFromXmlString<InstrumentLoggingData>(dataItem.Data);
            foreach (var side in instrumentLoggingData.MemorySessions.StrictSides())
            {
                // Uses the first InstrumentId element found under the MemorySessions/Left or
                // MemorySessions/Right element for this side.
                InstrumentId oldHipcKey = Utils.DeserializeFromXmlString<InstrumentId>(
                    xml.Root
                        .Element("MemorySessions")
                        .Element(side.ToString())
                        .Descendants("InstrumentId")
                        .First().ToString());

                MemorySession memorySession = instrumentLoggingData.MemorySessions.Value(side);

                // Version 0 records get product model version 1.0; version 1 records pass null,
                // which leaves ProductModelVersion unset on the legacy key.
                string productModelVersion = version == 0 ? new Version(1, 0).ToString() : null;

                memorySession.InstrumentId = CreateBrandedInstrumentFromLegacyHipcKey(
                    oldHipcKey, instrumentLoggingData.ReleasePackageVersion?.Value(side), productModelVersion);
            }

            // After the sides are rebuilt, the record is stamped as version 4.0 and written back
            // into the item's Data.
            instrumentLoggingData.SetReleasePackageVersion();
            instrumentLoggingData.ClassVersion = new PersistentDataVersion
            {
                MajorVersion = 4,
                MinorVersion = 0,
            };
            dataItem.Data = Utils.SerializeToXmlString(instrumentLoggingData);
        }

        // Maps the old identifier fields onto a legacy key and asks the model for a branded
        // instrument without acoustics; a null version string becomes a null Version instead of
        // being parsed.
        private HipcConfiguration CreateBrandedInstrumentFromLegacyHipcKey(InstrumentId hipcKey, string releasePackageVersion, string productModelVersion)
        {
            var legacyKey = new LegacyHipckey
            {
                BatterySize = hipcKey.BatterySize,
                FittingLevel = hipcKey.FittingLevel,
                ProductModel = hipcKey.ProductModel,
                HardwareCapabilities = hipcKey.HardwareCapabilities,
                ProductModelVersion = productModelVersion == null ? (Version)null : Version.Parse(productModelVersion),
                Style = hipcKey.Style,
                ReleasePackageVersion = releasePackageVersion == null ? (Version)null : Version.Parse(releasePackageVersion),
            };

            return hipcModel.CreateBrandedInstrumentFromLegacyHipckeyWithoutAcoustics(legacyKey).ToHipcConfiguration();
        }

        // Each side first gets its release package version as a property, has its acoustics
        // resolved, and is then rebuilt by the model from its property dictionary before the
        // record is restamped as 4.0.
        private void UpgradeFormatFromVersion2(DataItem dataItem)
        {
            InstrumentLoggingData logData = Utils.DeserializeFromXmlString<InstrumentLoggingData>(dataItem.Data);
            foreach (var side in logData.MemorySessions.StrictSides())
            {
                var memorySession = logData.MemorySessions.Value(side);
                HipcConfiguration brandedInstrument = memorySession.InstrumentId;
                brandedInstrument.SetProperty(new VersionProperty("ReleasePackageVersion", Version.Parse(logData.ReleasePackageVersion.Value(side))));

                selectionEngine.ResolveIncorrectlyMergedAcoustics(brandedInstrument);

                memorySession.InstrumentId = hipcModel.CreateBrandedInstrumentFromLegacyHipcConfiguration(brandedInstrument.ToPropertyDictionary()).ToHipcConfiguration();
            }

            logData.SetReleasePackageVersion();
            logData.ClassVersion = new PersistentDataVersion
            {
                MajorVersion = 4,
                MinorVersion = 0,
            };
            dataItem.Data = Utils.SerializeToXmlString(logData);
        }

        // Same as the version 2 upgrade except that each side's configuration is modified where it
        // is and not rebuilt by the model.
        private void UpgradeFormatFromVersion3(DataItem dataItem)
        {
            InstrumentLoggingData logData = Utils.DeserializeFromXmlString<InstrumentLoggingData>(dataItem.Data);
            foreach (var side in logData.MemorySessions.StrictSides())
            {
                HipcConfiguration brandedInstrument = logData.MemorySessions.Value(side).InstrumentId;
                brandedInstrument.SetProperty(new VersionProperty("ReleasePackageVersion", Version.Parse(logData.ReleasePackageVersion.Value(side))));
                selectionEngine.ResolveIncorrectlyMergedAcoustics(brandedInstrument);
            }

            logData.SetReleasePackageVersion();
            logData.ClassVersion = new PersistentDataVersion
            {
                MajorVersion = 4,
                MinorVersion = 0,
            };
            dataItem.Data = Utils.SerializeToXmlString(logData);
        }

        // Returns the largest session id across all non-null pairs and their sides, with a floor
        // of 0; for example, an empty session or ids of -2 give 0, and ids 3 and 5 give 5.
        private static int GetMaxExistingId(SessionData sessionData)
        {
            var maxExistingId = 0;

            var existingIds = new List<int>(sessionData.MemorySessions
                .Where(sideable => sideable != null)
                .SelectMany(sideable => sideable.AsEnumerable(), (sideable, session) => session.SessionId));
            if (existingIds.Count > 0)
            {
                int max = existingIds.Max();
                if (max > maxExistingId)
                {
                    maxExistingId = max;
                }
            }

            return maxExistingId;
        }
    }
}
