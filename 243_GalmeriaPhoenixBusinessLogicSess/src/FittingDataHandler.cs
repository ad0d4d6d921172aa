/*
 * Converts fitting data between the live session and per-side persisted records, and checks or
 * upgrades stored records. Create builds one FittingData record per side from the session, and all
 * records from one call share a fresh session id. SetToSession writes a record back into its side,
 * creating any missing session containers on the way. Validate and the version 0 upgrade both
 * parse the stored XML through GetFittingData and apply the tinnitus check. A version 0 record
 * that passes has its battery beep forced on and the latest class version written back into the
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    [Export(typeof(IDataItemHandler), IsSingleton = true)]
    internal sealed class FittingDataHandler : IDataItemHandler, ILoggable
    {
        /// <summary>
        /// Optional logger; when none was injected this stays null and Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<FittingDataHandler>> logging;

        public ILogging Logging => logging?.Value;
        private readonly ITinnitusEngine tinnitusEngine;

        [ImportingConstructor]
        public FittingDataHandler(ITinnitusEngine tinnitusEngine, [Instance(IsOptional = true)] Lazy<ILogging<FittingDataHandler>> logging = null)
        {
            this.tinnitusEngine = tinnitusEngine;
            this.logging = logging;
        }

        /// <summary>
        /// Type of data supported by this handler.
        /// </summary>
        public DataItemType SupportedDataType
        {
            get { return DataItemType.FittingData; }
        }

        /// <summary>
        /// Creates persistent data to save from current session.
        /// </summary>
        /// <param name="sessionData">Current session data.</param>
        /// <returns>
        /// Resulting persistent data.
        /// </returns>
        public PersistentData[] Create(SessionData sessionData)
        {
            var fittingDataList = new List<PersistentData>();
            // One id is generated per call and shared by every side's record, so records saved
            // together carry the same id.
            string sessionId = Guid.NewGuid().ToString();

            if (sessionData?.HISystemConfiguration != null)
            {
                // A record is made for each side that StrictSides yields from the product
                // registrations, and the other session parts are read for that same side.
                foreach (var side in sessionData.HISystemConfiguration.HIProdRegs.StrictSides())
                {
                    var data = new FittingData(sessionId)
                    {
                        Side = side,
                        BinauralUnits = sessionData.HISystemConfiguration.BinauralUnits,
                        HiProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side),
                        GainsBlockedData = sessionData?.GainsBlockedData?.Value(side),
                        EndUserSettings = sessionData?.EndUserSettings?.Value(side),
                    };
                    // FittingId is copied only when the session has one; otherwise the record
                    // keeps whatever the FittingData constructor set.
                    if (sessionData.FittingControlState?.FittingId != null)
                    {
                        data.FittingId = sessionData.FittingControlState.FittingId.Value(side);
                    }
                    data.FittingSoftwareVersion = sessionData.FittingSoftwareVersion;
                    fittingDataList.Add(data);
                }
            }

            // An empty result, such as for a session without a system configuration, is returned
            // as null rather than as an empty array.
            return fittingDataList.Any() ? fittingDataList.ToArray() : null;
        }

        public void SetToSession(PersistentData data, SessionData sessionData)
        {
            // Data of any other type is ignored. sessionData must be non-null, because it is
            // dereferenced without a check.
            var fittingData = data as FittingData;
            if (fittingData != null)
            {
                // Missing containers are created before assigning, so each side can be filled on
                // its own; loading left and then right fills both sides of the same objects.
                if (sessionData.HISystemConfiguration == null)
                {
                    sessionData.HISystemConfiguration = new SystemProdRegs();
                }

                // BinauralUnits is not per side, so each record that is loaded overwrites it, and
                // the last side loaded wins.
                sessionData.HISystemConfiguration.BinauralUnits = fittingData.BinauralUnits;

                if (fittingData.HiProdRegs != null)
                {
                    if (sessionData.HISystemConfiguration.HIProdRegs == null)
                    {
                        sessionData.HISystemConfiguration.HIProdRegs = new Sideable<HIProdRegs>();
                    }
                    sessionData.HISystemConfiguration.HIProdRegs.Assign(fittingData.Side, fittingData.HiProdRegs);
                }

                if (sessionData.FittingControlState == null)
                {
                    sessionData.FittingControlState = new FittingControlState();
                }

                if (sessionData.FittingControlState.FittingId == null)
                {
                    sessionData.FittingControlState.FittingId = new Sideable<Guid>();
                }
                // Unlike prod regs, FittingId and GainsBlockedData are assigned without a null
                // check on the record's value, so a null GainsBlockedData is stored for that side.
                sessionData.FittingControlState.FittingId.Assign(fittingData.Side, fittingData.FittingId);

                if (sessionData.GainsBlockedData == null)
                {
                    sessionData.GainsBlockedData = new Sideable<GainsBlockedData>();
                }
                sessionData.GainsBlockedData.Assign(fittingData.Side, fittingData.GainsBlockedData);

                // The container is created only when there is something to store, so a session
                // with no end user settings keeps null.
                if (sessionData.EndUserSettings == null && fittingData.EndUserSettings != null)
                {
                    sessionData.EndUserSettings = new Sideable<DictionaryProperty>();
                }

                if (fittingData.EndUserSettings != null)
                {
                    sessionData.EndUserSettings.Assign(fittingData.Side, fittingData.EndUserSettings);
                }

                Utils.UpdatePersistedFittingSoftwareVersion(sessionData, data.FittingSoftwareVersion);
            }
        }

        /// <summary>
        /// Upgrade fitting data in XML from version 0 to the latest version
        /// </summary>
        private bool UpgradeFormatFromVersion0(DataItem item)
        {
            // Returns false without touching the item when the XML cannot be parsed or the
            // tinnitus check fails.
            var fittingData = GetFittingData(item);
            if (fittingData == null) { return false; }
            if (!ValidateTinnitusFsvm(fittingData)) { return false; }
            // A record without prod regs or general units is upgraded without a beep correction.
            CorrectBatteryFinal(fittingData);

            // Marks the record as current and replaces item.Data, so the stored XML itself becomes
            // the upgraded form.
            fittingData.ClassVersion = FittingData.LatestPersistentDataVersion();
            item.Data = Utils.SerializeToXmlString(fittingData);
            return true;
        }

        public bool HandleVersion(DataItem dataItem, OfficePersister.XmlContentVersion versions, bool performUpgrade)
        {
            if (dataItem == null || dataItem.DataType != DataItemType.FittingData)
            {
                return false;
            }
            // Only the major version matters. For version 0, performUpgrade false returns true,
            // meaning supported, and performUpgrade true returns the upgrade's outcome. Version 1
            // needs nothing, and any other version, newer ones included, is rejected.
            switch (versions.XmlSrcMajorVersion)
            {
                case 0:
                    return !performUpgrade || UpgradeFormatFromVersion0(dataItem);
                case 1:
                    return true;
                default:
                    return false;
            }
        }

        public LoadResult Validate(DataItem dataItem)
        {
            // A record that cannot be parsed or fails the tinnitus check is reported as needing
            // setting rather than as valid.
            var fittingData = GetFittingData(dataItem);
            if (fittingData != null && ValidateTinnitusFsvm(fittingData))
            {
                return new LoadResult { Result = ValidationResult.IsValid };
            }
            return new LoadResult { Result = ValidationResult.RequiresSetting };
        }

        private bool ValidateTinnitusFsvm(FittingData fittingData)
        {
            // When the engine reports tinnitus as configurable or read-only, the record is
            // accepted as is. Otherwise it passes only if no program in its prod regs has tinnitus
            // enabled.
            if (tinnitusEngine.IsTinnitusConfigurable() || tinnitusEngine.IsTinnitusReadOnly())
            {
                return true;
            }
            return tinnitusEngine.IsTinnitusEnabledForAnyProgram(fittingData?.HiProdRegs) == false;
        }


        private void CorrectBatteryFinal(FittingData fittingData)
        {
            // Missing prod regs, general units, indicator unit or beep entry leave the data unchanged.
            var beepCorrection = fittingData.HiProdRegs?.GeneralUnits?.FirstOrDefault(u => u.Name == "Indicator")
                ?.StringValue.FirstOrDefault(pr => pr.Name == "BatteryFinalWarningBeep");
            // Only an existing beep entry is changed; no entry is added.
            if (beepCorrection != null)
            {
                beepCorrection.Value = "Enable";
            }
        }

        private FittingData GetFittingData(DataItem item)
        {
            // Only XmlException is caught and logged; a null item or any other deserialization
            // error goes to the caller.
            try
            {
                return Utils.DeserializeFromXmlString<FittingData>(item.Data);
            }
            catch (XmlException e)
            {
                this.Log().Warn("Unable to parse session data for validation", e);
                return null;
            }
        }
    }
}
