using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using Syrora.MpConfig;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.Office;
// using Galmeria.Phoenix.BusinessLogic.OfficeLoggingManager;
// using Galmeria.Phoenix.BusinessLogic.Validation;
using Galmeria.Phoenix.Composition;
using Phoenix.Serialize;

// using ClassVersion = Galmeria.Phoenix.BusinessLogic.ClassVersion;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// OfficePersister is the interface between the business layer and
    /// the persistence format. Its responsibility is to create a session
    /// for office and create session data object from office session.
    /// </summary>
    [Export(typeof (IOfficePersister), IsSingleton = true)]
    internal sealed class OfficePersister : IOfficePersister, ILoggable
    {
        /// <summary>
        /// Structure for holding version information.
        /// </summary>
        internal struct XmlContentVersion
        {
            public int XmlSrcMinorVersion { get; internal set; }
            public int XmlSrcMajorVersion { get; internal set; }
            public int TargetClassMinorVersion { get; internal set; }
            public int TargetClassMajorVersion { get; internal set; }
        }

        private readonly IDataItemHandler[] dataItemHandlers;
        private readonly HcpPreferenceVersionResolver hcpPreferenceVersionResolver;
        private DateTime timestampOfficeSession;
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        private const double RECDMinRange = -60.0;
        private const double RECDMaxRange = 40.0;
        private const double REURMinRange = -40.0;
        private const double REURMaxRange = 60.0;
        private readonly IQueryHipcModel hipcModel;

        /// <summary>
        /// Implements interface ILoggable
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public OfficePersister(
            IDataItemHandler[] dataItemHandler,
            HcpPreferenceVersionResolver hcpPreferenceVersionResolver,
            Lazy<IOfficeSystemManager> officeSystemManager,
            IQueryHipcModel hipcModel,
            [Instance(IsOptional = true)] ILogging<OfficePersister> logging = null)
        {
            Logging = logging;
            // The handler array is required because every conversion path looks up handlers in it.
            // The other dependencies are not checked.
            this.dataItemHandlers = dataItemHandler ?? throw new ArgumentNullException(nameof(dataItemHandler));
            this.hcpPreferenceVersionResolver = hcpPreferenceVersionResolver;
            this.officeSystemManager = officeSystemManager;
            this.hipcModel = hipcModel;
        }

        /// <summary>
        /// Provides an office session from the data in a business logical session data object.
        /// </summary>
        /// <param name="blSessionData">session data created by the Business Logic from the original client data.</param>
        /// <returns>an officeSession created by the Persister from the session data object.</returns>
        public OfficeSessionData CreateOfficeSession(SessionData blSessionData)
        {
            // CheckParameters returns true on failure, so a null input yields a null result.
            if (CheckParameters(blSessionData))
            {
                return null;
            }

            // Get time of office session...
            this.timestampOfficeSession = DateTime.Now;

            var officeSession = CreateOfficeSessionSummary(blSessionData);

            var commonDataItems = new List<DataItem>();

            var sideDataItems = new Sideable<List<DataItem>>
            {
                Left = new List<DataItem>(),
                Right = new List<DataItem>()
            };

            foreach (var plugIn in dataItemHandlers)
            {
                // Each handler contributes its own items; a null collection from a handler is
                // skipped.
                var persistentDataCollection = plugIn.Create(blSessionData);

                if (persistentDataCollection != null)
                {
                    foreach (PersistentData persistentData in persistentDataCollection)
                    {
                        var dataItem = Serialize(persistentData);

                        if (dataItem != null)
                        {
                            // Only ClientProfile items go to common data, and only FittingData and
                            // Selection items go to a side. LoggingData, FittingParadigm and None
                            // items are serialized but then dropped.
                            switch (dataItem.DataType)
                            {
                                case DataItemType.None:
                                    break;

                                case DataItemType.FittingParadigm:
                                    break;

                                case DataItemType.LoggingData:
                                    break;

                                case DataItemType.ClientProfile:
                                    commonDataItems.Add(dataItem);
                                    break;

                                case DataItemType.FittingData:
                                    if (persistentData is FittingData fittingData)
                                    {
                                        // An item goes to the side named by its own Side property.
                                        // A FittingData item that is not of the FittingData type
                                        // is not placed anywhere.
                                        sideDataItems.Value(fittingData.Side).Add(dataItem);
                                    }

                                    break;

                                case DataItemType.Selection:
                                    if (persistentData is SelectionData selectionData)
                                    {
                                        sideDataItems.Value(selectionData.Side).Add(dataItem);
                                    }

                                    break;

                                case DataItemType.LowFrequencyFit:
                                    throw new NotImplementedException();

                                default:
                                    throw new NotImplementedException();
                            }
                        }
                    }
                }
            }

            officeSession.CommonData = commonDataItems.ToArray();

            // Data is always null at this point, because CreateOfficeSessionSummary never sets it.
            // A side with no items is stored as null rather than as an empty array.
            if (officeSession.Data == null)
            {
                officeSession.Data = new Sideable<DataItem[]>
                {
                    Left = sideDataItems.Value(StrictSide.Left).Count == 0 ? null : sideDataItems.Value(StrictSide.Left).ToArray(),
                    Right = sideDataItems.Value(StrictSide.Right).Count == 0 ? null : sideDataItems.Value(StrictSide.Right).ToArray()
                };
            }

            return officeSession;
        }

        /// <summary>
        /// Provides a business session data object with data from an office session.
        /// </summary>
        /// <param name="officeSession">the office session created by a client.</param>
        /// <returns>a session data object.</returns>
        public SessionData CreateBusinessLogicSession(OfficeSessionData officeSession)
        {
            if (officeSession == null)
            {
                this.Logging.Log().Warn("Persister.CreateBusinessLogicSession(): OfficeSessionData parameter is NULL");
                return null;
            }

            // The object is pre-populated so that handlers can write into ClientData, RealEarData,
            // InstrumentSelection and FittingId without null checks. RealEarData starts as
            // Computed until REM data marks it Manual, and AgeInMonths is -1 until a profile sets
            // it.
            var sessionData = new SessionData
            {
                ClientData = new ClientData
                {
                    ClinicalPatient = new ClinicalPatient
                    {
                        AgeInMonths = -1,
                        RealEarData = new Sideable<RealEarData>
                        {
                            Left = new RealEarData
                            {
                                DataOriginRECD = RealEarDataOrigin.Computed,
                                DataOriginREUG = RealEarDataOrigin.Computed
                            },

                            Right = new RealEarData
                            {
                                DataOriginRECD = RealEarDataOrigin.Computed,
                                DataOriginREUG = RealEarDataOrigin.Computed
                            }
                        }
                    },

                    SocialClient = new SocialClient()
                },

                HISystemConfiguration = new SystemProdRegs
                {
                    HIProdRegs = new Sideable<HIProdRegs>()
                },

                InstrumentSelection = new Sideable<InstrumentSelectionData>(),

                FittingControlState = new FittingControlState
                {
                    FittingId = new Sideable<Guid>()
                }
            };

            if (officeSession.AudiogramData != null)
            {
                sessionData.OfficeSession = new OfficeSession
                {
                    ActiveAudiogram = Serialization.ToXmlString(officeSession.AudiogramData, null)
                };
            }

            if (officeSession.CommonData != null)
            {
                // officeSession.CommonData contains ClientProfile and FittingParadigm (where applicable) data handled below
                
                foreach (var commonPersistentData in officeSession.CommonData.Where(x=>x.DataType != DataItemType.FittingParadigm))
                {
                    if (commonPersistentData != null)
                    {
                        // One item that fails to deserialize abandons the whole session and
                        // returns null, not a partial session.
                        if (!AddToSessionData(commonPersistentData, sessionData))
                        {
                            return null;
                        }
                    }
                }
            }

            if (officeSession.Data != null)
            {
                foreach (var side in officeSession.Data.StrictSides())
                {
                    if (officeSession.Data.Value(side) != null)
                    {
                        // Items are applied in stored order per side. Because handlers write into
                        // the shared session, a later item of the same type may overwrite an
                        // earlier one.
                        for (var i = 0; i < officeSession.Data.Value(side).Length; i++)
                        {
                            if (officeSession.Data.Value(side)[i] != null &&
                                !AddToSessionData(officeSession.Data.Value(side)[i], sessionData))
                            {
                                return null;
                            }
                        }
                    }
                }
            }

            if (officeSession.FastView != null)
            {
                sessionData.FastView = new FastViewData
                {
                    Data = officeSession.FastView.Data,
                    Format = ToFastViewFormat(officeSession.FastView.Format)
                };
            }

            if (sessionData.PersistedFittingSoftwareVersion != null)
            {
                // The repair runs if any side's persisted major version is below 4, and is then
                // applied to every side that needs it.
                if (sessionData.PersistedFittingSoftwareVersion.AsEnumerable().Any(pv => pv.MajorVersion < 4))
                {
                    //Due to Wifi-bug in firmware a zero value (below 500 Hz) was set to VENT option in logking files
                    //this has been corrected in fitting software FS v.4.0
                    //Here the vent option is corrected in the sessiondata object(i.e. selected Receiver) if needed
                    PatchInvalidAcoustics(sessionData);
                }
            }

            return sessionData;
        }

        private void PatchInvalidAcoustics(SessionData sessionData)
        {
            var realEarDatas = sessionData.ClientData?.ClinicalPatient?.RealEarData;
            if (realEarDatas == null)
            {
                return;
            }

            foreach (var side in realEarDatas.StrictSides())
            {
                var acousticOptions = realEarDatas.Value(side).RECDMeasurementAcousticsConfiguration?.AcousticOptions;
                if (acousticOptions != null)
                {
                    // SingleOrDefault throws if a side carries more than one Receiver option or
                    // more than one Vent option.
                    var receiverOption = acousticOptions.SingleOrDefault(a => a.AcousticType == BusinessLogic.AcousticType.Receiver);
                    if (receiverOption != null)
                    {
                        var ventOption = acousticOptions.SingleOrDefault(v => v.AcousticType == BusinessLogic.AcousticType.Vent);
                        // Only configurations that have a receiver but no vent are repaired. An
                        // existing vent is never replaced.
                        if (ventOption == null)
                        {
                            // This assumes an instrument selection exists for each side that has
                            // real ear data.
                            var productRegulatoryConfig = sessionData.InstrumentSelection.Value(side).InstrumentKey;
                            var HipcStringVentOptions =
                                hipcModel.GetAvailableVents(productRegulatoryConfig.ToHearingDeviceConfiguration(),
                                    receiverOption.Value);
                            // Get none-null vent from list of option(s)
                            var HipcStringvent2 = HipcStringVentOptions.FirstOrDefault();
                            if (HipcStringvent2 != null)
                            {
                                // None-null vent present at hipc, select the first and replace vent in AcousticsConfiguration
                                if (HipcStringvent2 != "HIPC.Vent.None")
                                {
                                    // The enlarged array is assigned back explicitly, because
                                    // Array.Resize allocates a new array that the configuration
                                    // does not yet reference.
                                    Array.Resize(ref acousticOptions, acousticOptions.Length + 1);
                                    acousticOptions[acousticOptions.Length - 1] = new BusinessLogic.AcousticOption
                                    {
                                        AcousticType = BusinessLogic.AcousticType.Vent,
                                        Value = HipcStringvent2
                                    };
                                    realEarDatas.Value(side).RECDMeasurementAcousticsConfiguration.AcousticOptions =
                                        acousticOptions;
                                }
                            }
                        }
                    }
                }
            }
        }

        private static FastViewFormat ToFastViewFormat(OfficeFastViewFormat format)
        {
            // This maps by enum member name, not by number. An office format with no same-named
            // FastViewFormat member falls back to CsvLF.
            if (Enum.TryParse(format.ToString(), out FastViewFormat value))
            {
                return value;
            }

            return FastViewFormat.CsvLF;
        }

        /// <summary>
        /// Assigns office client data to a business logic client data object.
        /// </summary>
        /// <param name="sessionData">contains client data constructed by the Business Logic.</param>
        /// <param name="officeClientData">contains client data.</param>
        public void AssignClientData(SessionData sessionData, OfficeClientData officeClientData)
        {
            // Set the business logic client data...
            // ... client data ...
            var patient = sessionData.ClientData.ClinicalPatient;

            // An undefined or None gender value leaves the patient's existing gender unchanged.
            if (Enum.IsDefined(typeof (GenderId), officeClientData.Gender))
            {
                var gender = (GenderId) officeClientData.Gender;

                if (gender != GenderId.None)
                {
                    patient.Gender = gender;
                }
            }

            // The language code is filled in only when missing, so an existing code is kept.
            if (patient.LanguageCode == null)
            {
                // Default language is "None"
                patient.LanguageCode = "None";
            }
        }


        /// <summary>
        /// Extracts and assigns client profile data from office session to session data
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="officeSession"></param>
        public void AssignClientProfileData(SessionData sessionData, OfficeSessionData officeSession)
        {
            if (officeSession == null)
            {
                Logging.Log().Warn("AssignClientProfileData: officeSession is null. Call ignored");
                return;
            }

            if (officeSession.CommonData == null ||
                !officeSession.CommonData.Any())
            {
                Logging.Log().Warn("AssignClientProfileData: officeSession has no CommonData. Call ignored");
                return;
            }

            // Only the first ClientProfile item is applied. The result of AddToSessionData is
            // ignored, so a failed deserialization is only logged.
            var dataItem = officeSession.CommonData.FirstOrDefault(e => e.DataType == DataItemType.ClientProfile);

            if (dataItem == null)
            {
                Logging.Log().Warn("AssignClientProfileData: officeSession has not client profile data. Call ignored");
                return;
            }

            AddToSessionData(dataItem, sessionData);
        }

        /// <summary>
        /// Assigns office audiogram data to a business logic client data object.
        /// </summary>
        /// <param name="sessionData">contains client data constructed by the Business Logic.</param>
        /// <param name="officeAudiogramData">contains audiogram data.</param>
        public void AssignAudiogramData(SessionData sessionData, OfficeAudiogramData officeAudiogramData)
        {
            var patient = sessionData.ClientData.ClinicalPatient;

            patient.MeasuredAudiograms = Utils.Convert(officeAudiogramData);

            // Audiometry is derived from the office audiogram only if it is not already set, so
            // existing audiometry is kept. HcpPreferences should be assigned before this call,
            // because the conversion reads them.
            if (patient.Audiometry == null)
            {
                AssignAudiometricData(sessionData, officeAudiogramData);
            }

            // IsBCAudiogramExcluded is reset to null when no side has a non-empty bone-conduction
            // audiogram.
            if (patient.MeasuredAudiograms == null ||
                patient.MeasuredAudiograms.All(audiogramSet => audiogramSet.BCAudiogram == null || audiogramSet.BCAudiogram.IsEmpty()))
            {
                // If Bone Conduction Audiogram is null for all sides, set IsBCAudiogramExcluded to null...
                patient.IsBCAudiogramExcluded = null;
            }
        }

        /// <summary>
        /// Assigns office audiometric data to a business logic client data object.
        /// </summary>
        /// <param name="sessionData">contains client data constructed by the Business Logic.</param>
        /// <param name="officeAudiogramData">contains audiogram data.</param>
        public void AssignAudiometricData(SessionData sessionData, OfficeAudiogramData officeAudiogramData)
        {
            // ... audiometric data ...
            var patient = sessionData.ClientData.ClinicalPatient;

            patient.Audiometry = Utils.ConvertAudiometricData(officeAudiogramData, sessionData.HcpPreferences);
        }

        /// <summary>
        /// Assigns office user data to a business logic user data object.
        /// </summary>
        /// <param name="sessionData">contains session data constructed by the Business Logic.</param>
        /// <param name="officeUserData">Xml string containing user data.</param>
        /// <param name="defaultHcpPreferences"></param>
        public void AssignUserData(SessionData sessionData, string officeUserData, string defaultHcpPreferences)
        {
            // With no stored user data, the defaults are used directly. Otherwise the stored data
            // is first reconciled with the defaults by the version resolver, then unwrapped from
            // its version wrapper.
            if (string.IsNullOrEmpty(officeUserData))
            {
                // No hcp preferences have been made
                sessionData.HcpPreferences = Utils.DeserializeFromXmlString<HcpPreferenceData>(defaultHcpPreferences, null);
            }
            else
            {

                var resolvedPreferences = hcpPreferenceVersionResolver.ResolveVersionConflict(officeUserData, defaultHcpPreferences);
                var hpd = Utils.DeserializeFromXmlString<HcpPreferenceDataWithVersion>(resolvedPreferences, null);
                sessionData.HcpPreferences = hpd.HcpPreferenceData;
            }
        }

        /// <summary>
        /// Gets xml representation of hcp preference data as stored in office. 
        /// The subset of settings ment for office are selected from the session data object.
        /// </summary>
        /// <param name="sessionData">contains session data constructed by the Business Logic.</param>
        /// <returns>Xml string containing user data</returns>
        public string GetUserData(SessionData sessionData)
        {
            var preferencesWithVersion = new HcpPreferenceDataWithVersion { HcpPreferenceData = sessionData.HcpPreferences };
            return Utils.SerializeToXmlString(preferencesWithVersion, null);
        }

        /// <summary>
        /// Queries if fast view are supported for current office
        /// </summary>
        /// <returns></returns>
        public bool CanProcessFastViews(OfficeConnectionKey connectionKey)
        {
            return officeSystemManager.Value.GetOfficeCapabilities(connectionKey).CanProcessFastViews;
        }

        /// <summary>
        /// provides maximum size (in bytes) of Fast view images. Can be null if equallity to mail-size is needed.
        /// </summary>
        /// <returns></returns>
        public int? MaxFastViewSize(OfficeConnectionKey connectionKey)
        {
            return officeSystemManager.Value.GetOfficeCapabilities(connectionKey).MaxFastViewSize;
        }

        public void AssignInstrumentLoggingData(SessionData sessionData, IList<DataItem> officeLoggingData)
        {
            // Filter out only the entries with dataformatversion greater than or equal to 300
            if (officeLoggingData != null)
            {
                // Entries with a DataFormatVersion below 300 are dropped. 300 is the value
                // InstantiateDataItem stamps on every item it writes.
                var loggingList = officeLoggingData.Where(l => l.DataFormatVersion >= 300).ToList();

                // The array is sized for all filtered entries before any entry is checked. Entries
                // that fail the version check leave their slots unfilled.
                sessionData.MemorySessions = new Sideable<MemorySession>[loggingList.Count];

                // Nothing special here; no expectations about version. Everything is read
                // and based on that expected to be supported. Otherwise an "old version"-exception
                // of some kind will be thrown. 
                foreach (var instrumentLoggingData in loggingList)
                {
                    // performUpgrade is true here, so an older entry is upgraded in place before
                    // being added. Only entries reporting Current are applied.
                    if (CheckVersionSupport(instrumentLoggingData, true).Result == ValidationResult.Current)
                    {
                        AddToSessionData(instrumentLoggingData, sessionData);
                    }
                }
            }
        }

        ///<summary>
        ///This method handles incompatibility check of this session relative to application.
        ///</summary>
        ///<param name="officeSession">the session content in Oas file.</param>
        ///<param name="performUpgrade">false will turn off upgrade of xml content to enable cheking prior to load.</param>
        ///<returns>
        ///A LoadResult struct containing ValidationResult and info about incompatibilities, if any.
        ///</returns>
        public LoadResult Validate(OfficeSessionData officeSession, bool performUpgrade)
        {
            if (officeSession == null)
            {
                this.Logging.Log().Warn("Persister.Validate(): OfficeSessionData parameter is NULL");
                return new LoadResult
                    {
                        Result = ValidationResult.Incompatible
                    };
            }

            // A session with neither common nor device items is NotLoadable rather than
            // Incompatible.
            if (!CanCheckVersionSupport(officeSession))
            {
                return new LoadResult { Result = ValidationResult.NotLoadable };
            }

            // First validate every single part of this session
            // ... common session data...
            if (officeSession.CommonData != null)
            {
                // officeSession.CommonData contains ClientProfile and FittingParadigm where applicable, data handled below -not needed at present
                foreach (var commonPersistentData in officeSession.CommonData.Where(x=>x.DataType != DataItemType.FittingParadigm))
                {
                    if (commonPersistentData != null)
                    {
                        var result = CheckVersionSupport(commonPersistentData, performUpgrade);
                        // Common data stops at its first non-Current result and returns it
                        // unchanged, unlike device data, whose results are merged.
                        if (result.Result != ValidationResult.Current)
                        {
                            return result;
                        }

                    }
                }
            }

            // ... session data per instrument ...
            if (officeSession.Data != null)
            {
                // All device items on both sides are checked before deciding, so the verdict
                // follows a fixed priority: Incompatible, then NotLoadable, then Upgraded. The
                // order of items does not matter.
                var deviceItemResults =
                    officeSession.Data.StrictSides()
                        .SelectMany(
                            side => (officeSession.Data.Value(side) ?? new DataItem[0]).Where(data => data != null)
                                .Select(d => CheckVersionSupport(d, performUpgrade))).ToArray();

                // ...check each device item result - check for ValidationResult.Incompatible first, then ValidationResult.NotLoadable,
                //    then ValidationResult.Upgraded. Regardless of common client data...
                if (deviceItemResults.Any(x => x.Result == ValidationResult.Incompatible))
                {
                    return new LoadResult { Result = ValidationResult.Incompatible };
                }

                if (deviceItemResults.Any(x => x.Result == ValidationResult.NotLoadable))
                {
                    return new LoadResult { Result = ValidationResult.NotLoadable };

                }

                // Upgraded results are collected so that all their Info texts can be joined into
                // one message with "[br/]" separators.
                var upgrades = deviceItemResults.Where(x => x.Result == ValidationResult.Upgraded).ToArray();
                if (upgrades.Any())
                {
                    
                    return new LoadResult
                    {
                        Result = ValidationResult.Upgraded,
                        Info =
                            "There are incompatibilities between the stored session data and the fitting software.[br/][br/]" +
                            string.Join("[br/]", upgrades.Select(r => r.Info))
                    };
                }
            }

            // Nothing more to say.
            return new LoadResult
            {
                Result = ValidationResult.Current
            };
        }


        /// <summary>
        /// Assigns REM data to a business logic session data object.
        /// </summary>
        /// <param name="sessionData">contains session data where REM data should be assigned.</param>
        /// <param name="officeREMData">The class containing the REM/PD data.</param>
        /// <param name="remDataType">The specific REM/PD data types contained in the OfficeREMData class.</param>
        public Sideable<RemDataType[]> AssignREMData(SessionData sessionData, OfficeRemData officeREMData, RemDataType[] remDataType)
        {
            var changedRemData = new Sideable<List<RemDataType>>();

            foreach (var side in officeREMData.MeasurementData.StrictSides())
            {
                // The result of Copy is discarded. patientData on the next line is the stored
                // object itself, which this loop then modifies in place.
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side)?.Copy();
                var patientData = sessionData.ClientData.ClinicalPatient.RealEarData.Value(side);
                var curMeasurement = officeREMData.MeasurementData.Value(side);

                // A measurement is taken only if its type was requested and it is non-empty.
                // Values are clamped before comparison, so a change is reported only when the
                // clamped result differs from what is stored.
                if (remDataType.Contains(RemDataType.REURGain) && curMeasurement.REUR != null && !curMeasurement.REUR.IsEmpty())
                {
                    var validateReurValues = ValidateReurValues(curMeasurement.REUR);
                    // The side is marked as changed even when no previous measurement was stored.
                    if (!validateReurValues.Equals(patientData.MeasuredREUG))
                    {
                        AddRemDataType(changedRemData, side, RemDataType.REURGain);
                    }

                    patientData.MeasuredREUG = validateReurValues;
                    patientData.ModificationDateREUG = curMeasurement.CreationDate;

                    //If real ear measurement has data for the requested type, mark this data entry as coming
                    //from a real ear manual entry.
                    patientData.DataOriginREUG = RealEarDataOrigin.Manual;
                }

                if (remDataType.Contains(RemDataType.RECD) && curMeasurement.RECD != null && !curMeasurement.RECD.IsEmpty())
                {
                    // The RECD range is -60 to 40 and the REUR range is -40 to 60. For example, a
                    // RECD value of 45 is stored as 40, and -70 is stored as -60.
                    var validateRecdValues = ValidateRecdValues(curMeasurement.RECD);
                    if (!validateRecdValues.Equals(patientData.MeasuredRECD))
                    {
                        AddRemDataType(changedRemData, side, RemDataType.RECD);
                    }
                    patientData.MeasuredRECD = validateRecdValues;
                    patientData.ModificationDateRECD = curMeasurement.CreationDate;

                    //If real ear measurement has data for the requested type, mark this data entry as coming
                    //from a real ear manual entry.
                    patientData.DataOriginRECD = RealEarDataOrigin.Manual;
                }

                sessionData.ClientData.ClinicalPatient.RealEarData.Assign(side, patientData);
            }

            // A side with no changed data is returned as null, not as an empty array.
            return new Sideable<RemDataType[]>()
            {
                Left = changedRemData.Left?.ToArray(),
                Right = changedRemData.Right?.ToArray()
            };
        }

        private static void AddRemDataType(Sideable<List<RemDataType>> changed, StrictSide side, RemDataType remDataType)
        {
            // This creates the side's list on first use and appends to it afterwards.
            if (changed.HasSide(side))
            {
                changed.Value(side).Add(remDataType);
                return;
            }

            changed.Assign(side, new List<RemDataType> { remDataType });
        }

        private static bool CanCheckVersionSupport(OfficeSessionData officeSession)
        {
            if (officeSession.CommonData != null && officeSession.CommonData.Any())
            {
                return true;
            }

            if (officeSession.Data != null)
            {
                // The condition is true if any side holds at least one entry, even a null entry.
                if (officeSession.Data.Any(item => item.Any()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Converts a measurement to AcousticAudiogram (internal format) to OfficeAudiogram (send format)
        /// </summary>
        /// <param name="measuredAudiogram"></param>
        /// <returns>The measurement in OfficeAudiogram format</returns>
        public OfficeAudiogramData ConvertToOfficeAudiogram(Sideable<AudiogramSet> measuredAudiogram)
        {
            return Utils.Convert(measuredAudiogram);
        }

        #region Office device identification...

        /// <summary>
        /// Create an OfficeSessionData object from the data in the business logic session data object.
        /// </summary>
        /// <param name="blSessionData">session data created by the business logic.</param>
        /// <returns>an office session data object.</returns>
        private OfficeSessionData CreateOfficeSessionSummary(SessionData blSessionData)
        {
            string leftProductString = null;
            string rightProductString = null;

            string leftSerialNumber = null;
            string rightSerialNumber = null;

            if (blSessionData.InstrumentSelection != null)
            {
                var leftSelectionData = blSessionData.InstrumentSelection.Left;
                var leftProduct = leftSelectionData?.InstrumentKey?.ProductModel();
                if (!string.IsNullOrEmpty(leftProduct))
                {
                    // Both name and serial number are taken only when a product model is present.
                    // The name is the product model and the style joined by a space. A missing
                    // serial number is written as an empty string.
                    leftProductString = leftProduct + " " + leftSelectionData.InstrumentKey.Style();
                    leftSerialNumber = leftSelectionData.SerialNumber;
                }

                var rightSelectionData = blSessionData.InstrumentSelection.Right;
                var rightProduct = rightSelectionData?.InstrumentKey?.ProductModel();
                if (!string.IsNullOrEmpty(rightProduct))
                {
                    rightProductString = rightProduct + " " + rightSelectionData.InstrumentKey.Style();
                    rightSerialNumber = rightSelectionData.SerialNumber;
                }
            }
            var officeSession = new OfficeSessionData
            {
                // Summary...
                Summary = new OfficeSessionSummary
                {
                    CreationDate = timestampOfficeSession,
                    Description = "Phoenix: OfficePersister: OfficeSessionSummary instance with dummy data!!!",
                    ModuleId = 0,
                    SelectedInstruments = new Sideable<OfficeDeviceSummary>
                    {
                        Left = !string.IsNullOrEmpty(leftProductString)
                            ? new OfficeDeviceSummary()
                            {
                                Name = leftProductString,
                                SerialNumber = leftSerialNumber ?? string.Empty
                            }
                            : null,
                        Right = !string.IsNullOrEmpty(rightProductString)
                            ? new OfficeDeviceSummary()
                            {
                                Name = rightProductString,
                                SerialNumber = rightSerialNumber ?? string.Empty
                            }
                            : null
                    }
                }
            };
       
            return officeSession;
        }

        #endregion


        private LoadResult CheckVersionSupport(DataItem dataItem, bool performUpgrade)
        {
            var validationResult = new LoadResult { Result = ValidationResult.Incompatible };

            if (dataItem != null &&
                !string.IsNullOrEmpty(dataItem.Data))
            {
                var versions = GetVersions(dataItem.Data);

                // Major versions decide compatibility; minor versions are only logged. A source
                // major equal to the target is validated as is, a lower one is upgraded, and a
                // higher one is Incompatible.
                if (versions.XmlSrcMajorVersion <= versions.TargetClassMajorVersion)
                {
                    // Validate current version...
                    if (versions.XmlSrcMajorVersion == versions.TargetClassMajorVersion)
                    {
                        validationResult = ValidateCurrentVersion(dataItem);

                        if (validationResult.Result == ValidationResult.NotLoadable)
                        {
                            this.Logging.Log().Warn("Persister.ValidateCurrentVersion: Validating {0} data failed.",
                                dataItem.DataType.ToString());
                        }
                    }
                    else
                    {
                        // Upgrade xml to current version...
                        if (UpgradeXmlToCurrentVersion(dataItem, versions, performUpgrade))
                        {
                            // Upgrade ok...
                            validationResult = new LoadResult { Result = ValidationResult.Current };
                        }
                        else
                        {
                            validationResult = new LoadResult { Result = ValidationResult.NotLoadable };

                            this.Logging.Log().Warn(
                                "Persister.CheckVersionSupport: Upgrade of xml content for {0}:PersistentData failed. xml v{1}.{2} | target class v{3}.{4}",
                                dataItem.DataType.ToString(),
                                versions.XmlSrcMajorVersion,
                                versions.XmlSrcMinorVersion,
                                versions.TargetClassMajorVersion,
                                versions.TargetClassMinorVersion);
                        }
                    }
                }
                else
                {
                    // Version mismatch - not supported in this version...
                    validationResult = new LoadResult { Result = ValidationResult.Incompatible };

                    this.Logging.Log().Warn(
                        "Persister.CheckVersionSupport: Version mismatch: xml content for {0}:PersistentData not supported. xml V{1}.{2} | target class V{3}.{4}",
                        dataItem.DataType,
                        versions.XmlSrcMajorVersion,
                        versions.XmlSrcMinorVersion,
                        versions.TargetClassMajorVersion,
                        versions.TargetClassMinorVersion);
                }
            }
            else
            {
                this.Logging.Log().Warn("Persister.CheckVersionSupport: DataItem parameter or its content is null or empty.");
            }

            return validationResult;
        }

        private LoadResult ValidateCurrentVersion(DataItem dataItem)
        {
            try
            {
                // The first handler whose SupportedDataType matches is used, so at most one
                // handler per data type takes effect. No handler, or a null result, yields
                // NotLoadable.
                var plugIn = dataItemHandlers.FirstOrDefault(dih => dih.SupportedDataType == dataItem?.DataType);
                var result = plugIn?.Validate(dataItem);
                if (result == null)
                {
                    result = new LoadResult();
                    result.Result = ValidationResult.NotLoadable;
                }

                return result;
            }
            catch (ArgumentException)
            {
                return new LoadResult { Result = ValidationResult.NotLoadable };
            }
        }

        private bool UpgradeXmlToCurrentVersion(DataItem dataItem, XmlContentVersion versions, bool performUpgrade)
        {
            try
            {
                var plugIn = dataItemHandlers.FirstOrDefault(dih => dih.SupportedDataType == dataItem?.DataType);

                // A missing handler counts as a failed upgrade, which the caller reports as
                // NotLoadable.
                return plugIn?.HandleVersion(dataItem, versions, performUpgrade) ?? false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the persistent data contained in a dataitem as a named object to in the business session data object.
        /// </summary>
        /// <param name="dataItem">the dataitem holding the name of the object.</param>
        /// <param name="blSessionData">the business logic session data object.</param>
        private bool AddToSessionData(DataItem dataItem, SessionData blSessionData)
        {
            bool retVal = false;
            var persistentData = Deserialize(dataItem);
            var plugIn = dataItemHandlers.FirstOrDefault(dih => dih.SupportedDataType == dataItem.DataType);

            if (persistentData != null)
            {

                plugIn?.SetToSession(persistentData, blSessionData);
                retVal = true;
            }
            else
            {
                this.Logging.Log().Warn("Persister.AddToSessionData: Deserialization failed. DataType: {0}", dataItem.DataType);
            }

            return retVal;
        }

        private static Spectrum ValidateRecdValues(Spectrum inputSpectrum)
        {
            return ValidateValues(inputSpectrum, RECDMinRange, RECDMaxRange);
        }

        private static Spectrum ValidateReurValues(Spectrum inputSpectrum)
        {
            return ValidateValues(inputSpectrum, REURMinRange, REURMaxRange);
        }

        private static Spectrum ValidateValues(Spectrum inputSpectrum, double minRange, double maxRange)
        {
            // Frequencies are shared with the input by reference; only Values is a new array.
            // Input Values must not be null.
            var outputSpectrum = new Spectrum
            {
                Frequencies = inputSpectrum.Frequencies,
                Values = new double[inputSpectrum.Values.Length]
            };

            for (var i = 0; i < inputSpectrum.Values.Length; i++)
            {
                outputSpectrum.Values[i] = TrimValue(minRange, maxRange, inputSpectrum.Values[i]);
            }

            return outputSpectrum;
        }

        private static double TrimValue(double minRange, double maxRange, double value)
        {
            if (value < minRange)
            {
                return minRange;
            }

            if (value > maxRange)
            {
                return maxRange;
            }

            return value;
        }

        public DataItem SerializeMemorySession(Sideable<MemorySession> memorySession)
        {
            // Perform serialization of the array of measurements...
            if (memorySession == null)
            {
                return null;
            }
            
            var sessionData = new SessionData
            {
                MemorySessions = new[]{memorySession}
            };

            // Only the first LoggingData handler and the first item it creates are used. A null
            // collection yields null.
            var plugIn = dataItemHandlers.FirstOrDefault(dih => dih.SupportedDataType == DataItemType.LoggingData);
            if (plugIn == null)
            {
                return null;
            }
                
            var persistentDataCollection = plugIn.Create(sessionData);

            return persistentDataCollection?.Select(Serialize).FirstOrDefault();
        }

        /// <summary>
        /// Serializes a PersistentData object that among others holds the name 
        /// of the persistent data.
        /// </summary>
        /// <param name="persistentData">the persistent data.</param>
        /// <returns>a dataitem holding the persistent data.</returns>
        private DataItem Serialize(PersistentData persistentData)
        {
            DataItem retVal = null;
            if (persistentData == null)
            {
                this.Logging.Log().Warn("Persister.Serialize(): PersistentData parameter is NULL");
                return null;
            }

            // Dispatch is on the exact runtime type name, so a subclass of a listed type is not
            // matched and reaches the default case.
            var typeName = persistentData.GetType().Name;
            if (!string.IsNullOrEmpty(typeName))
            {
                switch (typeName)
                {
                    // These types produce no item. The caller must handle the null result, which
                    // CreateOfficeSession and SerializeMemorySession both do.
                    case nameof(RemoteControl):
                        break;

                    case "MeasurementData":
                        break;

                    case nameof(ClientProfile):
                        {
                            if (persistentData is ClientProfile clientProfileData)
                            {
                                retVal = this.InstantiateDataItem(clientProfileData);
                                retVal.DataType = DataItemType.ClientProfile;
                                retVal.Description = "Phoenix.BusinessLogic.SessionManager - OfficePersister: client profile description here...";
                            }

                            break;
                        }

                    case nameof(FittingData):
                        {
                            if (persistentData is FittingData fittingData)
                            {
                                retVal = this.InstantiateDataItem(fittingData);
                                retVal.DataType = DataItemType.FittingData;
                                retVal.Description = "Phoenix.BusinessLogic.SessionManager - OfficePersister: fitting data description here...";
                            }

                            break;
                        }

                    case nameof(SelectionData):
                        {
                            if (persistentData is SelectionData selectionData)
                            {
                                retVal = this.InstantiateDataItem(selectionData);
                                retVal.DataType = DataItemType.Selection;
                                retVal.Description = "Phoenix.BusinessLogic.SessionManager - OfficePersister: instrument selection description here...";
                            }

                            break;
                        }

                    case nameof(InstrumentLoggingData):
                        {
                            if (persistentData is InstrumentLoggingData instrumentLoggingData)
                            {
                                retVal = this.InstantiateDataItem(instrumentLoggingData);
                                retVal.DataType = DataItemType.LoggingData;
                                retVal.Description = "Phoenix.BusinessLogic.SessionManager - OfficePersister: logging data description here...";
                            }

                            break;
                        }

                    case "InSituRECDMeasurement":
                        // Types not listed here throw rather than being silently dropped.
                        throw new NotImplementedException();

                    default:
                        throw new NotImplementedException();
                }
            }
            else
            {
                // This case should actually not be able to occur since PersistentData is not abstract...
                throw new ArgumentException("Persister.Serialize(): persistentData.GetType().Name didn't return any data");
            }

            return retVal;
        }

        private DataItem InstantiateDataItem<T>(T persistentData)
        {
            return new DataItem
            {
                Data = Utils.SerializeToXmlString(persistentData, this),
                DataFormatVersion = 300,
                CreationDate = this.timestampOfficeSession
            };
        }

        /// <summary>
        /// Checks parameters. 
        /// </summary>
        /// <returns>true if something is not ok, false otherwise.</returns>
        private bool CheckParameters(SessionData blSessionData)
        {
            // Check input parameter...
            if (blSessionData == null)
            {
                this.Logging.Log().Warn("Persister.CreateOfficeSession(): SessionData parameter is NULL");
                return true;
            }
            return false;
        }

        /// <summary>
        /// deserialize OfficeAcousticSegment to an internal data objects. 
        /// </summary>
        /// <param name="oasDataItem">the data item to be converted</param>
        /// <returns>the acoustic segment as a list of persistent data.</returns>
        private PersistentData Deserialize(DataItem oasDataItem)
        {
            PersistentData retVal = null;

            if (oasDataItem == null)
            {
                // No session to create...
                this.Logging.Log().Warn("Persister.Deserialize(): DataItem parameter is NULL");
                return null;
            }

            switch (oasDataItem.DataType)
            {
                case DataItemType.ClientProfile:
                    {
                        var clientProfile = Utils.DeserializeFromXmlString<ClientProfile>(oasDataItem.Data, this);
                        if (clientProfile != null)
                        {
                            retVal = clientProfile;
                        }

                        break;
                    }

                case DataItemType.FittingData:
                    {
                        var fittingData = Utils.DeserializeFromXmlString<FittingData>(oasDataItem.Data, this);
                        if (fittingData != null)
                        {
                            retVal = fittingData;
                        }

                        break;
                    }

                case DataItemType.Selection:
                    {
                        var selectionData = Utils.DeserializeFromXmlString<SelectionData>(oasDataItem.Data, this);
                        if (selectionData != null)
                        {
                            retVal = selectionData;
                        }

                        break;
                    }

                case DataItemType.LoggingData:
                    {
                        var instrumentLoggingData = Utils.DeserializeFromXmlString<InstrumentLoggingData>(oasDataItem.Data, this);
                        if (instrumentLoggingData != null)
                        {
                            retVal = instrumentLoggingData;
                        }

                        break;
                    }

                // None and FittingParadigm deserialize to null, so AddToSessionData fails for
                // them. Callers filter FittingParadigm out beforehand.
                case DataItemType.None:
                case DataItemType.FittingParadigm:
                    break;

                case DataItemType.LowFrequencyFit:
                    // Unmapped data types throw, so a stored item of an unknown type aborts the
                    // whole load.
                    throw new NotImplementedException();

                default:
                    throw new NotImplementedException();
            }

            return retVal;
        }

        /// <summary>
        /// Get xml source major and minor version and target class major and minor version.
        /// </summary>
        /// <param name="xml">string containing the xml source</param>
        /// <returns>A structure or minor and major versions. </returns>
        private XmlContentVersion GetVersions(string xml)
        {
            // Defaults are chosen so that any failure to read versions leaves source major
            // (Int32.MaxValue) above target major (Int32.MinValue). CheckVersionSupport then takes
            // the mismatch branch and reports Incompatible instead of attempting validation or
            // upgrade.
            XmlContentVersion versions = new XmlContentVersion
            {
                XmlSrcMajorVersion = Int32.MaxValue,
                XmlSrcMinorVersion = Int32.MaxValue,
                TargetClassMajorVersion = Int32.MinValue,
                TargetClassMinorVersion = Int32.MinValue
            };

            // An empty string returns the sentinel versions, so an empty item is treated as
            // Incompatible by CheckVersionSupport, although this method only logs a warning.
            if (string.IsNullOrEmpty(xml))
            {
                // No data - actually not an error since a session may not contain 
                // e.g. ClientProfile and InstrumentProfiles
                this.Logging.Log().Warn("Persister.getVersions(): xml parameter is NULL or empty");
                return versions;
            }

            var xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.LoadXml(xml);
            }
            catch (XmlException xe)
            {
                var errorMsg = $"Persister.getVersions: Load() xml string failed. XML source: {xml}";
                this.Logging.Log().Error(errorMsg, xe);
                return versions;
            }

            // Get generic decamelized root name as string...
            var decamelizedRootName = xmlDocument.DocumentElement?.Name;

            if (decamelizedRootName == null)
            {
                this.Logging.Log()
                    .Error(
                        $"Persister.getVersions: Failed to obtain root node's name. XML source: {xml}");
                return versions;
            }

            // Handle generic cases like e.g. ClientProfile...
            // Example of xpath expression:
            // ".//ClientProfile//ClassVersion"
            var xpathExpression = ".//" + decamelizedRootName + "//ClassVersion";

            try
            {
                // Only the first ClassVersion under the root is read. A missing MajorVersion or
                // MinorVersion element keeps its Int32.MaxValue sentinel.
                var nodeXmlSrcVersion = xmlDocument.SelectSingleNode(xpathExpression);
                if (nodeXmlSrcVersion != null)
                {
                    if (nodeXmlSrcVersion["MajorVersion"] != null)
                    {
                        // Convert.ToInt32 can throw FormatException or OverflowException on
                        // non-numeric text. Neither is caught here, so such text propagates to the
                        // caller of Validate.
                        versions.XmlSrcMajorVersion = Convert.ToInt32(nodeXmlSrcVersion["MajorVersion"].InnerText,
                            CultureInfo.InvariantCulture);
                    }

                    if (nodeXmlSrcVersion["MinorVersion"] != null)
                    {
                        versions.XmlSrcMinorVersion = Convert.ToInt32(nodeXmlSrcVersion["MinorVersion"].InnerText,
                            CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (System.Xml.XPath.XPathException xpe)
            {
                var errorMsg =
                    $"Persister.getVersions(): expected path ({xpathExpression}) not found in xml content {xml}";
                this.Logging.Log().Error(errorMsg, xpe);
                return versions;
            }
            catch (NullReferenceException nre)
            {
                // Safeguard! Should IDEALLY never happen, but did, when Office was not sending any XML!!!
                var errorMsg =
                    $"Persister.getVersions(): Null reference exception caught while handling xml content: {xml}";
                this.Logging.Log().Error(errorMsg, nre);
                return versions;
            }

            // Identify xml target class major and minor versions...
            switch (decamelizedRootName)
            {
                //Non-specific target classes (same xml for input and output)
                case nameof(ClientProfile):
                    var cpc = new ClientProfile();
                    versions.TargetClassMajorVersion = cpc.ClassVersion.MajorVersion;
                    versions.TargetClassMinorVersion = cpc.ClassVersion.MinorVersion;
                    break;

                // Specialized target classes (different xml for input and output)
                case nameof(FittingData):
                    var fdc = new FittingData();
                    versions.TargetClassMajorVersion = fdc.ClassVersion.MajorVersion;
                    versions.TargetClassMinorVersion = fdc.ClassVersion.MinorVersion;
                    break;

                case nameof(SelectionData):
                    var sdc = new SelectionData();
                    versions.TargetClassMajorVersion = sdc.ClassVersion.MajorVersion;
                    versions.TargetClassMinorVersion = sdc.ClassVersion.MinorVersion;
                    break;

                case nameof(InstrumentLoggingData):
                    var ildc = new InstrumentLoggingData();
                    versions.TargetClassMajorVersion = ildc.ClassVersion.MajorVersion;
                    versions.TargetClassMinorVersion = ildc.ClassVersion.MinorVersion;
                    break;

                // Classes not handled in current version...
                case nameof(RemoteControl):
                    // Fall-through...
                case "InSituRECDMeasurement":
                    // Fall-through...
                case "MeasurementData":
                    // These roots leave the target at Int32.MinValue, so any stored item of these
                    // types is reported Incompatible.
                    break;

                default:
                    // Unknown roots also keep the Int32.MinValue target and end up Incompatible.
                    this.Logging.Log()
                        .Warn("Persister.getVersions(): target class {0} unknown", decamelizedRootName);
                    break;
            }

            // Yield result...
            return versions;
        }
    }
}
