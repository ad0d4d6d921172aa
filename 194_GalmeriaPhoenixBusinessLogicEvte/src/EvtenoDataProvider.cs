/*
 * Assembles a GenieNoahDTO describing the current client, the fitted hearing instruments and their
 * programs, posts it as JSON to the server address named in EvtenoConfiguration, and reports the
 * result as an EvtenoInfo status. SendData first gates on the office launcher, the configuration
 * file and the Noah server name, then fills the DTO in a fixed order. SetSides creates the
 * per-side HearingInstrument entries, and every later step looks those entries up by side, so it
 * must run before them. Session data is re-read from session storage by each step. The send uses a
 * per-call HttpClient whose certificate callback either accepts on configuration or compares the
 * certificate hash, and every failure is turned into a status value rather than thrown to the
 * caller.
 */
namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider
{
    using EVTENO.GENIE.DTO;
    using EVTENO.GENIE.DTO.Extended;
    using Syrora.MpConfig;
    using ApplicationService.LoggingService;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using BusinessLogic.Office;
    using BusinessLogic.SessionStorage;
    using Composition;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// Registered as a singleton, so one instance serves every SendData call; the fields hold only
    /// injected services, and each call builds its own DTO and configuration.
    /// </summary>
    [Export(typeof(IEvtenoDataProvider), IsSingleton = true)]
    public class EvtenoDataProvider : IEvtenoDataProvider, ILoggable
    {
        /// <summary>
        /// Lazy so the office managers are resolved on first use; every access goes through
        /// ?.Value, so a missing manager yields null values instead of an exception.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly IQueryHipcModel queryHipcModel;
        private readonly ISessionStorage sessionStorage;
        private readonly Lazy<IOfficeSystemManager> officeSystemManager;
        private readonly Lazy<IOfficeUserManager> officeUserManager;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly Lazy<ILogging<EvtenoDataProvider>> logging;
        /// <summary>
        /// Returns null when no logging was injected, because the field itself can be null.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public EvtenoDataProvider(
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IOfficeSystemManager> officeSystemManager,
            Lazy<IOfficeUserManager> officeUserManager,
            [Instance(IsOptional = true)] IQueryHipcModel queryHipcModel = null,
            [Instance(IsOptional = true)] ISessionStorage sessionStorage = null,
            [Instance(IsOptional = true)] IHttpClientFactory httpClientFactory = null,
            [Instance(IsOptional = true)] Lazy<ILogging<EvtenoDataProvider>> logging = null)
        {
            // The optional dependencies below may arrive as null and are stored as given.
            this.officeClientManager = officeClientManager;
            this.officeSystemManager = officeSystemManager;
            this.officeUserManager = officeUserManager;
            this.queryHipcModel = queryHipcModel;
            this.sessionStorage = sessionStorage;
            this.httpClientFactory = httpClientFactory;
            this.logging = logging;
        }

        public EvtenoInfo SendData(string sessionId, string officeClientIdSerialized, EvtenoLocalizedInformation localizedInformation)
        {
            // The status starts at DataNotSentHearingDeviceNotSupported, so every early return
            // before the status is changed reports that value.
            EvtenoInfo evtenoInfo = new EvtenoInfo()
            {
                EvtenoStatus = EvtenoStatus.DataNotSentHearingDeviceNotSupported,
                SessionId = sessionId
            };
            // NoahInformation and Patient are created up front because the helper methods write
            // into them without null checks.
            GenieNoahDTO evtenoData = new GenieNoahDTO()
            {
                NoahInformation = new NoahInformation(),
                Patient = new Patient()
            };

            // Created outside the try so the send step and its catch block can still read the
            // server address after an exception in the gathering step.
            EvtenoConfiguration evtenoConfiguration = new EvtenoConfiguration(this.Log().CreateLogging<EvtenoConfiguration>());
            try
            {
                // GetOfficeSummary is called twice. Only the Noah and Hiprom launchers go on; any
                // other launcher, or a null summary, returns DataNotSentHearingDeviceNotSupported
                // without posting anything.
                if ((officeSystemManager?.Value?.GetOfficeSummary()?.Launcher != OfficeId.Noah &&
                    officeSystemManager?.Value?.GetOfficeSummary()?.Launcher != OfficeId.Hiprom))
                {
                    // Returning here skips both the configuration load and the post.
                    return evtenoInfo;
                }

                // Load fills ConfigurationFileExists, ConfigurationFileValid and the addresses
                // read below; none of them are checked before this call.
                evtenoConfiguration.Load();
                this.Log().Debug("Evteno server address = {0}", evtenoConfiguration.EvtenoServerAddress);
                if (!evtenoConfiguration.ConfigurationFileExists)
                {
                    // With no configuration file the status stays at
                    // DataNotSentHearingDeviceNotSupported rather than a configuration error.
                    return evtenoInfo;
                }

                // Even if EVTENO failed to load configuration then we will try to set the evtenoConfigurationParsingError
                //if the configuration file was found.

                if (
                    !evtenoConfiguration.ConfigurationFileValid ||
                    string.IsNullOrEmpty(evtenoConfiguration?.EvtenoServerAddress))
                {
                    // Reached when a file exists but is invalid or has no server address; both
                    // cases share one status.
                    evtenoInfo.EvtenoStatus = EvtenoStatus.DataNotSentNoahDidNotLoadEvtenoConfiguration;
                    return evtenoInfo;
                }

                // A parse failure throws into the catch below, which leaves the status unchanged
                // and still lets the send step run.
                var officeConnectionKey = OfficeClientId.Parse(officeClientIdSerialized);

                //GetOfficeServerMachineSummary
                evtenoData = GetNoahServerInformation(officeConnectionKey.ConnectionKey, evtenoData, evtenoConfiguration.NoahServerName);
                // An empty server name stops the send only when the Noah settings file exists;
                // without that file the code goes on even with an empty name.
                if (evtenoData.NoahInformation.IsExistBusinessSystemSettingsXml && string.IsNullOrEmpty(evtenoData.NoahInformation.ServerName))
                {
                    //Connected to a different server name than already used
                    this.Log().Debug("Noah not connected to {0}", evtenoConfiguration.NoahServerName);
                    return evtenoInfo;
                }

                //At this point we are not certain that EvtenoData will be sent but we want to send a sensor with all intermediate information
                //to be able to identify a problem that is not related to data not sent (it could still be a connection error)
                evtenoInfo.EvtenoStatus = EvtenoStatus.DataHasBeenSent;

                // From here each step takes the DTO and returns the same instance; SetSides must
                // precede the three steps after it because they search HearingInstruments by side.
                evtenoData = GetClientId(evtenoData, officeConnectionKey);
                evtenoData = SetSides(evtenoData, sessionId);

                // Brand, model and hardware options come first, then serial numbers, programs and
                // accessories from the session, then translated texts and the language checked
                // just below.
                evtenoData = GetHiidConfiguration(evtenoData, sessionId);
                evtenoData = GetSessionEvtenoData(evtenoData, sessionId);
                evtenoData = GetLocalizedInformation(evtenoData, localizedInformation, sessionId);

                // A language that is not supported changes the status, logs a warning and returns
                // without posting.
                if (LanguageIsNotValid(evtenoData))
                {
                    evtenoInfo.EvtenoStatus = EvtenoStatus.DataNotSentNoahLanguageNotSupported;
                    this.Log().Warn("Evteno status {0}", evtenoInfo);
                    return evtenoInfo;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the status keeps whatever value it had
                // when the exception was thrown.
                this.Log().Error(ex.Message, ex);
                Console.WriteLine(ex.Message);
            }

            // Example: if an exception is thrown after the status became DataHasBeenSent, it is
            // still promoted here to DataSentToEvtenoServer, and only a failed post below can
            // lower it again.
            if (evtenoInfo.EvtenoStatus == EvtenoStatus.DataHasBeenSent)
            {
                // has been previously set in the try block.
                evtenoInfo.EvtenoStatus = EvtenoStatus.DataSentToEvtenoServer;
            }

            try
            {
                // Blocks on the async send; the second argument is a fifteen-second timeout. The
                // try block above may have failed, so this still runs with whatever evtenoData had
                // been filled in by then, even when the status was left at an early-return value.
                string ret = SendEvtenoData(evtenoData, evtenoConfiguration, 15).Result;

                // SendEvtenoData returns "Success={bool}, Status={code}", so this checks the
                // IsSuccessStatusCode part of that string.
                if (ret.Contains("Success=True"))
                {
                    this.Log().Debug(ret);
                    this.Log().Sensor(evtenoData, "EvtenoData");
                    Console.WriteLine(ret);
                }
                else
                {
                    this.Log().Warn("Post NOT successfull: {0}", ret);
                    this.Log().Sensor(evtenoData, "EvtenoData");
                    Console.WriteLine($"Post NOT successfull: {ret}");

                    evtenoInfo.EvtenoStatus = EvtenoStatus.DataNotSentCommunicationError;
                }
            }
            catch (Exception sendEvtenoDataException)
            {
                // Reading .Result wraps a failure in an AggregateException, so this takes the
                // message two levels below the caught exception; it is null when either level is
                // missing.
                var serverErrorMessage = sendEvtenoDataException.InnerException?.InnerException?.Message;
                var evtenoDataError = $"Communication error: {sendEvtenoDataException.Message}. \nInner Exception Message: {serverErrorMessage}.\nServer Address: {evtenoConfiguration.EvtenoServerAddress}.";
                this.Log().Warn("Post NOT successfull: {0}", evtenoDataError);
                this.Log().Sensor(evtenoData, "EvtenoData");
                Console.WriteLine($"Post NOT successfull: {evtenoDataError}");

                // Only this message text selects the certificate status; any other failure,
                // including a timeout, becomes DataNotSentCommunicationError.
                if (serverErrorMessage != null && serverErrorMessage.Contains("Could not establish trust relationship"))
                {
                    evtenoInfo.EvtenoStatus = EvtenoStatus.DataNotSentCertificateError;
                }
                else
                {
                    evtenoInfo.EvtenoStatus = EvtenoStatus.DataNotSentCommunicationError;
                }
            }

            return evtenoInfo;
        }

        /// <summary>
        /// True only when the side's binaural streaming register is a string register holding
        /// exactly "Cros"; a missing register, a non-string register or null session data gives
        /// false.
        /// </summary>
        private static bool HasCrosFitting(SessionData sessionData, StrictSide side)
        {
            return GetProdRegsStringValue(
                       sessionData?.HISystemConfiguration?.ProdRegs(),
                       Constants.ProdRegBinauralStreamingMode.CloneWithSide(side)) ==
                   "Cros";
        }

        /// <summary>
        /// Copies client number, names and latest session date from the office client summary; a
        /// null summary leaves those fields null, and the date is written only when present.
        /// </summary>
        private GenieNoahDTO GetClientId(GenieNoahDTO evtenoData, OfficeClientId officeClientId)
        {
            OfficeClientSummary officeClientSummary = officeClientManager?.Value?.LoadClientSummary(officeClientId);
            evtenoData.Patient.PatientNo = officeClientSummary?.ClientNumber;
            if (officeClientSummary?.LatestSessionSummary?.CreationDate != null)
            {
                evtenoData.NoahInformation.LastActionDate = officeClientSummary.LatestSessionSummary.CreationDate;
            }

            evtenoData.Patient.FirstName = officeClientSummary?.FirstName;
            evtenoData.Patient.LastName = officeClientSummary?.LastName;

            // The active user is looked up by the connection key, and a missing manager or user
            // leaves UserName null.
            string username = officeUserManager?.Value?.GetActiveUser(officeClientId?.ConnectionKey)?.Name;
            evtenoData.NoahInformation.UserName = username;

            return evtenoData;
        }

        /// <summary>
        /// Adds one HearingInstrument per selected side, in StrictSide enum order, each with empty
        /// Configuration and Translation objects for the later steps to fill.
        /// </summary>
        private GenieNoahDTO SetSides(GenieNoahDTO evtenoData, string sessionId)
        {
            SessionData sessionData = sessionStorage?.GetSessionForRead(sessionId);
            List<HearingInstrument> instrumentList = new List<HearingInstrument>();
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                // With no side selected, HearingInstruments becomes an empty array, and every
                // later per-side step then finds nothing to fill.
                if (sessionData.InstrumentSelection.HasSide(side))
                {
                    instrumentList.Add(new HearingInstrument()
                    {
                        FittedSide = ConvertSide(side),
                        Configuration = new HearingInstrumentConfiguration(),
                        Translation = new HearingInstrumentTranslation()
                    });
                }
            }

            // Replaces any instruments already on the DTO rather than adding to them.
            evtenoData.HearingInstruments = instrumentList.ToArray();
            return evtenoData;
        }

        /// <summary>
        /// Fills each fitted side's configuration from the side's instrument key: brand, model,
        /// style and generic model lose their prefixes, while push button and control wheel become
        /// flags.
        /// </summary>
        private GenieNoahDTO GetHiidConfiguration(GenieNoahDTO evtenoData, string sessionId)
        {
            SessionData sessionData = sessionStorage?.GetSessionForRead(sessionId);
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                // ConvertSide maps the StrictSide to the DTO's Side so the entry made by SetSides
                // is found; a side with no entry is skipped.
                HearingInstrument hearingInstrument =
                    evtenoData.HearingInstruments.FirstOrDefault(I => I.FittedSide == ConvertSide(side));

                if (hearingInstrument != null)
                {
                    var hipcIds = sessionData?.InstrumentSelection.Value(side).InstrumentKey;
                    if (hipcIds != null)
                    {
                        hearingInstrument.Configuration.InternalInstrumentBrand =
                            GetValueWithoutPrefix(hipcIds.Brand());
                        hearingInstrument.Configuration.InternalInstrumentModel =
                            GetValueWithoutPrefix(hipcIds.ProductModel());
                        hearingInstrument.Configuration.Style = GetValueWithoutPrefix(hipcIds.Style());
                        hearingInstrument.Configuration.GenericModel = GetValueWithoutPrefix(hipcIds.GenericModel());

                        // Requires an injected queryHipcModel; the returned generic model version
                        // is written with the invariant culture so the decimal separator does not
                        // depend on the machine's locale.
                        var versionInfo =
                            queryHipcModel.GetVersionInformation(hipcIds.ToHearingDeviceConfiguration());
                        hearingInstrument.Configuration.GenericModelVersion =
                            versionInfo.GenericModelVersion.ToString(CultureInfo.InvariantCulture);

                        // The push button and control wheel values are compared in full, prefix
                        // included, so only these exact strings set the flags.
                        var pushButton = hipcIds.PushButton();
                        hearingInstrument.Configuration.PushButton = pushButton == "HIPC.PushButton.Single";
                        var controlWheel = hipcIds.ControlWheel();
                        hearingInstrument.Configuration.ControlWheelDigital =
                            controlWheel == "HIPC.ControlWheel.Digital";
                        hearingInstrument.Configuration.ControlWheelWithStopPointsDigital =
                            controlWheel == "HIPC.ControlWheel.DigitalWithStopPoints";

                        // The same stripped fitting level is written to both FittingLevel and
                        // FittingLevelAcoustics.
                        var fittingLevel = GetValueWithoutPrefix(hipcIds.FittingLevel());
                        hearingInstrument.Configuration.FittingLevel = fittingLevel;
                        hearingInstrument.Configuration.Earpiece =
                            GetValueWithoutPrefix(hipcIds.Earpiece());
                        hearingInstrument.Configuration.FittingLevelAcoustics = fittingLevel;
                        hearingInstrument.Configuration.Vent =
                            GetValueWithoutPrefix(hipcIds.Vent());

                        // A new extended configuration is made per side; it only carries the
                        // double push button flag.
                        hearingInstrument.ConfigurationExtended = new HearingInstrumentConfigurationExtended();
                        hearingInstrument.ConfigurationExtended.DoublePushButton =
                            pushButton == "HIPC.PushButton.Double";
                    }
                }
            }

            return evtenoData;
        }

        /// <summary>
        /// Returns the text after the last dot, for example "a.b.c" gives "c"; null gives an empty
        /// string, and a value with no dot throws ArgumentException, which ends SendData's
        /// gathering step early.
        /// </summary>
        private static string GetValueWithoutPrefix(string fullyQualifiedValue)
        {
            if (fullyQualifiedValue == null)
            {
                return string.Empty;
            }

            var lastDot = fullyQualifiedValue.LastIndexOf(".", StringComparison.Ordinal);
            if (lastDot < 0)
            {
                throw new ArgumentException("Fully qualified value must be provided!", nameof(fullyQualifiedValue));
            }

            // A value ending in a dot, such as "a.b.", yields an empty string.
            return fullyQualifiedValue.Substring(lastDot + 1);
        }

        /// <summary>
        /// Copies translated texts onto each fitted side and takes the language from the first
        /// Label entry of the common information.
        /// </summary>
        private GenieNoahDTO GetLocalizedInformation(
            GenieNoahDTO evtenoData,
            EvtenoLocalizedInformation localizedInformation,
            string sessionId)
        {
            var sessionData = sessionStorage?.GetSessionForRead(sessionId);
            // A null localizedInformation or a missing Label entry leaves Language null, which
            // LanguageIsNotValid later treats as unsupported.
            evtenoData.NoahInformation.Language =
                localizedInformation?.CommonInformation?.FirstOrDefault(i => i.InformationType == LocalizedEvtenoInformationType.Label)?.Information;

            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                HearingInstrument hearingInstrument =
                    evtenoData.HearingInstruments.FirstOrDefault(I => I.FittedSide == ConvertSide(side));

                if (hearingInstrument != null)
                {
                    var sideLocalizedInformation = localizedInformation?.Information.Value(side);
                    if (sideLocalizedInformation != null)
                    {
                        // Each translation takes the first entry of its type for this side; a
                        // missing type gives null for that field.
                        hearingInstrument.Translation.Style =
                            GetLocalizedText(sideLocalizedInformation, LocalizedEvtenoInformationType.HipcStyle);
                        hearingInstrument.Translation.Earpiece = GetLocalizedText(
                            sideLocalizedInformation,
                            LocalizedEvtenoInformationType.HipcEarpiece);
                        hearingInstrument.Translation.Hook =
                            GetLocalizedText(sideLocalizedInformation, LocalizedEvtenoInformationType.HipcHook);
                        hearingInstrument.Translation.Vent =
                            GetLocalizedText(sideLocalizedInformation, LocalizedEvtenoInformationType.HipcVent);
                        hearingInstrument.Translation.FittingLevel = GetLocalizedText(
                            sideLocalizedInformation,
                            LocalizedEvtenoInformationType.HipcFittingLevel);

                        // The fitting level translation fills both FittingLevel and
                        // FittingLevelAcoustics, matching how GetHiidConfiguration fills the two
                        // configuration fields.
                        hearingInstrument.Translation.FittingLevelAcoustics = GetLocalizedText(
                            sideLocalizedInformation,
                            LocalizedEvtenoInformationType.HipcFittingLevel);

                        hearingInstrument.Translation.InternalInstrumentModel = GetLocalizedText(
                            sideLocalizedInformation,
                            LocalizedEvtenoInformationType.HipcProductModel);

                        hearingInstrument.Translation.GenericModel = GetLocalizedText(
                            sideLocalizedInformation,
                            LocalizedEvtenoInformationType.HipcGenericModel);

                        // Program translations are read only when the side also has general
                        // localized information, and the array is built by GetProgramSetups.
                        var sideLocalizedProgramInformation = localizedInformation?.ProgramInformation.Value(side);
                        if (sideLocalizedProgramInformation != null)
                        {
                            hearingInstrument.Translation.ProgramSetups =
                                GetProgramSetups(sideLocalizedProgramInformation, sessionData, side).ToArray();
                        }
                    }
                }
            }

            return evtenoData;
        }

        /// <summary>
        /// Returns the Information of the first entry with the given type, skipping null entries; a
        /// null array or no match yields null.
        /// </summary>
        private static string GetLocalizedText(
            LocalizedEvtenoInformation[] localizedInformation,
            LocalizedEvtenoInformationType informationType)
        {
            return localizedInformation?.FirstOrDefault(i => i?.InformationType == informationType)?.Information;
        }

        /// <summary>
        /// Programs are numbered by their position in the localized array, starting at 1 for the
        /// EVTENO id. The id is set only when that number is defined in ProgramId.
        /// </summary>
        private static List<ProgramSetup> GetProgramSetups(
            LocalizedEvtenoInformation[][] localizedProgramInformation,
            SessionData sessionData,
            StrictSide side)
        {
            // The counter advances once per entry, before the id checks, so numbering follows
            // array position even when an entry is null or gets no id.
            var programSetups = new List<ProgramSetup>();
            int evtenoProgramNumber = 0;

            foreach (LocalizedEvtenoInformation[] sideLocalizedProgramInformation in localizedProgramInformation)
            {
                var programSetup = new ProgramSetup()
                {
                    Name = sideLocalizedProgramInformation?.FirstOrDefault(i => i.InformationType == LocalizedEvtenoInformationType.ProgramName)?.Information,
                    Rationale = sideLocalizedProgramInformation?.FirstOrDefault(i =>
                        i.InformationType == LocalizedEvtenoInformationType.ProgramRationale)?.Information,
                    Transition = sideLocalizedProgramInformation?.FirstOrDefault(information => information.InformationType == LocalizedEvtenoInformationType.ProgramTransition)?.Information
                };

                evtenoProgramNumber++;
                // For example, the third entry gets number 3 and receives ProgramId 3 only if that
                // value is defined in the enum; otherwise Id keeps its default.
                if (Enum.IsDefined(typeof(ProgramId), evtenoProgramNumber))
                {
                    programSetup.Id = (ProgramId)evtenoProgramNumber;
                }

                // The same position minus one is used as the internal program id. For example, the
                // first entry is EVTENO id 1 and internal id 0. The CROS and speech-rescue values
                // are read only when that internal id is defined.
                if (Enum.IsDefined(typeof(BusinessLogic.ProgramId), evtenoProgramNumber - 1))
                {
                    var programId = (BusinessLogic.ProgramId)(evtenoProgramNumber - 1);
                    programSetup.CrosProgramSetting = GetInputSourceCrosSourceMixing(sessionData, side, programId);
                    programSetup.TurnOnSpeechRescue = GetFrequencyLoweringEnableActive(sessionData, side, programId);
                }

                // Every entry is added, whether or not it received an id, so the list length
                // equals the input length.
                programSetups.Add(programSetup);
            }

            return programSetups;
        }

        /// <summary>
        /// Fills each fitted side with its serial number, programs, register-derived flags,
        /// adaptation state and accessories. The accessories are shared across both sides in
        /// evtenoData.
        /// </summary>
        private GenieNoahDTO GetSessionEvtenoData(GenieNoahDTO evtenoData, string sessionId)
        {
            // Session data may be null; most reads below use null-conditional access, so missing
            // values fall back to null, false or the adaptation defaults.
            SessionData sessionData = sessionStorage?.GetSessionForRead(sessionId);
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                HearingInstrument hearingInstrument =
                    evtenoData.HearingInstruments.FirstOrDefault(I => I.FittedSide == ConvertSide(side));

                if (hearingInstrument != null)
                {
                    var config = hearingInstrument.Configuration;
                    // ConvertSerialNumber turns an empty serial into null, so both missing and
                    // empty serials are sent as null.
                    config.serial_number = ConvertSerialNumber(
                        sessionData?.InstrumentSelection?.Value(side)?.SerialNumber);
                    // These are the session's programs, separate from the translated programs that
                    // GetLocalizedInformation writes to Translation.ProgramSetups.
                    hearingInstrument.Configuration.ProgramSetups = GetProgramSessionEvtenoData(side, sessionData);
                    string valueString = GetProdRegsStringValue(
                        sessionData?.HISystemConfiguration?.ProdRegs(),
                        Constants.ProdRegVolumeControlEnable.CloneWithSide(side));
                    // True only for "Present" or "Enable" in any letter case; a missing or
                    // non-string register gives false.
                    hearingInstrument.Configuration.VolumeControlEnabled = ConvertToBoolean(valueString);
                    valueString = GetProdRegsStringValue(
                        sessionData?.HISystemConfiguration?.ProdRegs(),
                        Constants.ProdRegAutophoneEnable.CloneWithSide(side));
                    hearingInstrument.Configuration.AutophoneEnabled = ConvertToBoolean(valueString);
                    valueString = GetProdRegsStringValue(
                        sessionData?.HISystemConfiguration?.ProdRegs(),
                        Constants.ProdRegBinauralStreamingMode.CloneWithSide(side));
                    hearingInstrument.Configuration.HasCrosFitting = valueString == "Cros";
                    // Defaults that remain when the adaptation registers are missing: adaptation
                    // off and step Initial.
                    hearingInstrument.Configuration.AutomaticAdaptation = new AutomaticAdaptation() { TurnOn = false, CurrentStep = AutomaticAdaptationStep.Initial };
                    valueString = GetProdRegsStringValue(
                        sessionData?.HISystemConfiguration?.ProdRegs(),
                        Constants.ProdRegAdaptationManagerGlobalMode.CloneWithSide(side));
                    // Both "Auto" and "Pause" count as turned on; any other value, or none, leaves
                    // it off.
                    hearingInstrument.Configuration.AutomaticAdaptation.TurnOn = valueString == "Auto" || valueString == "Pause";
                    double? valueDouble = GetProdRegsDoubleValue(
                        sessionData?.HISystemConfiguration?.ProdRegs(),
                        Constants.ProdRegAdaptationManagerGlobalCurrentStep.CloneWithSide(side));
                    if (valueDouble != null)
                    {
                        // The register is truncated to an integer, so 2.7 becomes 2 and selects
                        // Refining; values other than 1, 2 or 3 keep Initial.
                        switch ((int)valueDouble)
                        {
                            case 1:
                                hearingInstrument.Configuration.AutomaticAdaptation.CurrentStep = AutomaticAdaptationStep.Initial;
                                break;
                            case 2:
                                hearingInstrument.Configuration.AutomaticAdaptation.CurrentStep = AutomaticAdaptationStep.Refining;
                                break;
                            case 3:
                                hearingInstrument.Configuration.AutomaticAdaptation.CurrentStep = AutomaticAdaptationStep.Ready;
                                break;
                        }
                    }

                    // Accessories are collected per side and then merged into one list on the DTO
                    // shared by both sides.
                    var accessoryList = new List<Accessory>();

                    BlePairedDevice[] blePairedDevices =
                        sessionData?.InstrumentSelection.Value(side).BlePairedDevices;
                    if (blePairedDevices != null)
                    {
                        foreach (AccessoryType accessoryType in Enum.GetValues(typeof(AccessoryType)))
                        {
                            DeviceType deviceTypeToFind = DeviceType.Unknown;
                            switch (accessoryType)
                            {
                                case AccessoryType.Mobile:
                                    deviceTypeToFind = DeviceType.SmartPhone;
                                    break;
                                case AccessoryType.Tablet:
                                    deviceTypeToFind = DeviceType.Tablet;
                                    break;
                                case AccessoryType.TeleCoil:
                                    deviceTypeToFind = DeviceType.TelecoilRepeater;
                                    break;
                                case AccessoryType.Tv:
                                    deviceTypeToFind = DeviceType.StreamingTv;
                                    break;
                            }
                            // Each accessory type with at least one paired device of the matching
                            // device type is added with that count as its quantity.
                            int count = blePairedDevices.Count(x => x.DeviceType == deviceTypeToFind);

                            if (count > 0)
                            {
                                accessoryList.Add(new Accessory()
                                {
                                    AccessoryType = accessoryType,
                                    Quantity = count
                                });
                            }
                        }
                    }

                    // An enabled autophone adds one accessory of type Other, independent of the
                    // paired devices.
                    if (hearingInstrument.Configuration.AutophoneEnabled)
                    {
                        accessoryList.Add(new Accessory
                        {
                            AccessoryType = AccessoryType.Other,
                            Quantity = 1
                        });
                    }

                    // On the second side the first side's accessories already exist and win.
                    // Example: left has Mobile 1, right has Mobile 2 and Tv 1, so the result is
                    // Mobile 1 and Tv 1, with quantities not summed.
                    if (evtenoData.Accessories != null && evtenoData.Accessories.Length > 0)
                    {
                        // Remove incoming accessories of same type as our result to avoid duplication
                        var existingAccessoryList = evtenoData.Accessories.ToList();
                        List<Accessory> filteredList = accessoryList.Where(newItem =>
                                existingAccessoryList.All(x => x.AccessoryType != newItem.AccessoryType))
                            .ToList();
                        accessoryList = existingAccessoryList.Concat(filteredList).ToList();
                    }

                    // Overwritten for every fitted side, so after the loop it holds the merged
                    // list from all sides.
                    evtenoData.Accessories = accessoryList.ToArray();
                }
            }

            return evtenoData;
        }

        /// <summary>
        /// Takes the first register with the locator and returns its value only if it is a string
        /// register; any other register type gives null.
        /// </summary>
        private static string GetProdRegsStringValue(IEnumerable<ProdRegsValue> prodRegs, HiProdRegsLocator locator)
        {
            return (prodRegs?.FirstOrDefault(p => p.Locator == locator) as StringProdRegs)?.Value;
        }
        /// <summary>
        /// Same lookup as GetProdRegsStringValue, but only a double register gives a value.
        /// </summary>
        private static double? GetProdRegsDoubleValue(IEnumerable<ProdRegsValue> prodRegs, HiProdRegsLocator locator)
        {
            return (prodRegs?.FirstOrDefault(p => p.Locator == locator) as DoubleProdRegs)?.Value;
        }

        /// <summary>
        /// Converts the side's session programs to DTO program setups; returns null when the
        /// session has no program list and an empty array when none map.
        /// </summary>
        private static ProgramSetup[] GetProgramSessionEvtenoData(StrictSide side, SessionData sessionData)
        {
            BusinessLogic.ProgramSetup[] programSetups =
                sessionData?.InstrumentSelection?.Value(side)?.Programs?.ProgramSetups;
            if (programSetups == null)
            {
                return null;
            }

            var programSetupList = new List<ProgramSetup>();
            foreach (BusinessLogic.ProgramSetup programSetup in programSetups)
            {
                var setup = new ProgramSetup();
                // Only P1 to P4 map to a DTO id; any other program is left out of the result
                // entirely.
                ProgramId? evtenoProgramNumber = ConvertToEvtenoProgramId(programSetup.ProgramId);
                if (evtenoProgramNumber != null)
                {
                    setup.Id = evtenoProgramNumber.Value;
                    setup.Name = programSetup.ProgramLabel;
                    setup.Rationale = programSetup.RationaleName;
                    // Both values are read from the program's registers, so a program missing the
                    // looked-up units throws into SendData's catch.
                    setup.CrosProgramSetting = GetInputSourceCrosSourceMixing(sessionData, side, programSetup.ProgramId);
                    setup.TurnOnSpeechRescue = GetFrequencyLoweringEnableActive(
                        sessionData,
                        side,
                        programSetup.ProgramId);

                    programSetupList.Add(setup);
                }
            }

            return programSetupList.ToArray();
        }

        /// <summary>
        /// Reads the program's CROS source mixing only when the side has a CROS fitting; otherwise
        /// it returns NotAssociated.
        /// </summary>
        private static CrosProgramSetting GetInputSourceCrosSourceMixing(
            SessionData sessionData,
            StrictSide side,
            BusinessLogic.ProgramId programId)
        {
            CrosProgramSetting crosProgramSetting = CrosProgramSetting.NotAssociated;
            if (HasCrosFitting(sessionData, side))
            {
                // First throws InvalidOperationException when the InputSource unit or
                // CrosSourceMixing value is missing, which ends SendData's gathering step.
                string value = sessionData?.HISystemConfiguration?.HIProdRegs?.Value(side)[programId]
                    .ProgramUnits.ToList().First(x => x.Name == "InputSource").StringValue.First(x => x.Name == "CrosSourceMixing").Value;
                if (value != null)
                {
                    // Values other than the three listed leave NotAssociated.
                    switch (value)
                    {
                        case "MicAndStream":
                            crosProgramSetting = CrosProgramSetting.MicAndStream;
                            break;
                        case "MicOnly":
                            crosProgramSetting = CrosProgramSetting.MicOnly;
                            break;
                        case "StreamOnly":
                            crosProgramSetting = CrosProgramSetting.StreamOnly;
                            break;
                    }
                }
            }

            return crosProgramSetting;
        }

        /// <summary>
        /// True only when the program's Active value under FrequencyLoweringEnable is exactly "On";
        /// a missing unit or value name makes First throw.
        /// </summary>
        private static bool GetFrequencyLoweringEnableActive(
            SessionData sessionData,
            StrictSide side,
            BusinessLogic.ProgramId programId)
        {
            bool frequencyLoweringEnable = false;
            string value = sessionData.HISystemConfiguration?.HIProdRegs?.Value(side)[programId]
                .ProgramUnits.ToList().First(x => x.Name == "FrequencyLoweringEnable").StringValue.First(x => x.Name == "Active").Value;
            if (value != null)
            {
                frequencyLoweringEnable = value == "On";
            }

            return frequencyLoweringEnable;
        }

        /// <summary>
        /// Posts the serialized DTO and returns "Success={bool}, Status={code}" built from the
        /// response; transport errors are logged and rethrown to SendData.
        /// </summary>
        private async Task<string> SendEvtenoData(GenieNoahDTO evtenoData, EvtenoConfiguration evtenoConfiguration, int timeoutSendData)
        {
            try
            {
                using (var clienthandler = new HttpClientHandler()
                {
                    ClientCertificateOptions = ClientCertificateOption.Automatic,
                    UseDefaultCredentials = true,
                    ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                    {
                        // Any SSL policy error rejects the certificate, even when validation is
                        // switched off in the configuration.
                        if (errors != System.Net.Security.SslPolicyErrors.None)
                        {
                            return false;
                        }

                        // A CertValidation value of "false" in any letter case accepts every
                        // certificate that passed the policy check.
                        if (evtenoConfiguration.CertValidation.ToUpperInvariant().Equals("FALSE"))
                        {
                            return true;
                        }

                        // Otherwise GetCertHashString gives the certificate's SHA-1 hash as hex,
                        // compared to the configured CertHash ignoring letter case.
                        var hash = certificate?.GetCertHashString();
                        if (hash != null)
                        {
                            return Equals(hash.ToLower(), evtenoConfiguration.CertHash.ToLower());
                        }

                        return false;
                    }
                })
                using (HttpClient client = httpClientFactory.Create(clienthandler))
                {
                    // The TimeSpan arguments are days, hours, minutes and seconds, so the value 15
                    // passed by SendData gives a fifteen-second timeout.
                    client.Timeout = new TimeSpan(0, 0, 0, timeoutSendData);
                    var requestContent = JsonSerializer(evtenoData);
                    // Asks the server to close the connection after the response, since the client
                    // and handler are disposed after this one request.
                    client.DefaultRequestHeaders.Add("Connection", "close");

                    var url = new Uri(evtenoConfiguration.EvtenoServerAddress);
                    using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                        request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");

						using (var result = await client.SendAsync(request).ConfigureAwait(false))
						{
							// Only the success flag and status code are kept; the response body is
							// never read.
							return $"Success={result.IsSuccessStatusCode}, Status={result.StatusCode}";
						}
					}
				}
			}
			catch (Exception ex)
			{
                this.Log().Error(ex.Message, ex);
                Console.WriteLine(ex.Message);
                // Rethrowing lets SendData's catch pick between the certificate and communication
                // error statuses.
                throw;
			}
		}

		/// <summary>
		/// Returns true, meaning unsupported, when the language is null or when its upper-case form
		/// contains none of "EN", "DA" or "DESIGNTIME"; for example "en-US" is accepted and "fr-FR"
		/// is not.
		/// </summary>
		private static bool LanguageIsNotValid(GenieNoahDTO evtenoData)
        {
            if (evtenoData != null && evtenoData.NoahInformation?.Language != null)
            {
                return !evtenoData.NoahInformation.Language.ToUpperInvariant().Contains("EN") &&
                       !evtenoData.NoahInformation.Language.ToUpperInvariant().Contains("DA") &&
                       !evtenoData.NoahInformation.Language.ToUpperInvariant().Contains("DESIGNTIME");
            }

            return true;
        }

        /// <summary>
        /// Compares ignoring letter case; null gives false.
        /// </summary>
        private static bool ConvertToBoolean(string value)
        {
            var valueUpper = value?.ToUpperInvariant();
            return valueUpper == "PRESENT" || valueUpper == "ENABLE";
        }

        /// <summary>
        /// Every value other than Right maps to Left.
        /// </summary>
        private static Side ConvertSide(StrictSide side)
        {
            Side returnSide = Side.Left;
            if (side == StrictSide.Right)
            {
                returnSide = Side.Right;
            }

            return returnSide;
        }

        /// <summary>
        /// Returns null for every program id other than P1 to P4, and GetProgramSessionEvtenoData
        /// skips those programs.
        /// </summary>
        private static ProgramId? ConvertToEvtenoProgramId(BusinessLogic.ProgramId programId)
        {
            ProgramId? returnValueProgram = null;
            switch (programId)
            {
                case BusinessLogic.ProgramId.P1:
                    returnValueProgram = ProgramId.P1;
                    break;
                case BusinessLogic.ProgramId.P2:
                    returnValueProgram = ProgramId.P2;
                    break;
                case BusinessLogic.ProgramId.P3:
                    returnValueProgram = ProgramId.P3;
                    break;
                case BusinessLogic.ProgramId.P4:
                    returnValueProgram = ProgramId.P4;
                    break;
            }

            return returnValueProgram;
        }

        /// <summary>
        /// DataContractJsonSerializer is built for the static type T, so the DTO's data contract
        /// attributes decide the JSON shape; the bytes are decoded as UTF-8.
        /// </summary>
        public static string JsonSerializer<T>(T data)
        {
            string serializedJsonText = string.Empty;
            using (var ms = new MemoryStream())
            {
                var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                ser.WriteObject(ms, data);
                serializedJsonText = Encoding.UTF8.GetString(ms.ToArray());
            }

            return serializedJsonText;
        }

        /// <summary>
        /// Decides which Noah server name goes into the DTO and whether the Noah settings file
        /// exists, the two values SendData checks before going on.
        /// </summary>
        private GenieNoahDTO GetNoahServerInformation(
            BusinessLogic.Office.OfficeConnectionKey officeConnectionKey,
            GenieNoahDTO evtenoDTO,
            string noahServerNameFromEvtenoConfiguration)
        {
            string filePathName = string.Empty;

            // A configured name containing "UNITTEST", case-sensitive, first looks for the
            // settings file next to this assembly.
            if (noahServerNameFromEvtenoConfiguration.Contains("UNITTEST"))
            {
                filePathName = Path.GetDirectoryName(typeof(EvtenoDataProvider).Assembly.Location) + "\\BusinessSystemSettings.xml";
            }

            // Falls back to the common application data folder when no test path was chosen or the
            // test file is missing.
            if (string.IsNullOrEmpty(filePathName) || !File.Exists(filePathName))
            {
                filePathName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                 + "\\HIMSA\\Noah\\BusinessSystemSettings.xml";
            }

            evtenoDTO.NoahInformation.IsExistBusinessSystemSettingsXml = File.Exists(filePathName);
            string serverName =
                officeSystemManager?.Value?.GetOfficeServerMachineSummary(officeConnectionKey)?.Name;
            // The office-reported name is kept only if it contains the configured name; otherwise
            // the settings file is tried, if it exists.
            if (!IsNoahServerNameTheSameAsInEvtenoConfiguration(serverName, noahServerNameFromEvtenoConfiguration))
            {
                serverName = null;
            }

            if (serverName == null && evtenoDTO.NoahInformation.IsExistBusinessSystemSettingsXml)
            {
                serverName = GetNoahServerNameFromNoahSettingsFile(
                    filePathName,
                    noahServerNameFromEvtenoConfiguration);
            }

            // Null becomes an empty string, which SendData treats as a mismatch when the settings
            // file exists.
            evtenoDTO.NoahInformation.ServerName = serverName ?? string.Empty;

            return evtenoDTO;
        }

        /// <summary>
        /// Containment, not equality, ignoring letter case: configured "SRV1" matches reported
        /// "srv1.example" but not "SRV". An empty configured name matches any non-null name.
        /// </summary>
        private static bool IsNoahServerNameTheSameAsInEvtenoConfiguration(
            string noahServerName,
            string noahServerNameFromEvtenoConfiguration)
        {
            return noahServerName != null && noahServerName.ToUpperInvariant()
                .Contains(
                    noahServerNameFromEvtenoConfiguration.ToUpperInvariant());
        }

        /// <summary>
        /// Looks under Settings, ServerProfiles for the first Profile whose ServerName attribute
        /// matches the configured name, then checks that profile's LastUsedProfile attribute.
        /// </summary>
        private string GetNoahServerNameFromNoahSettingsFile(string filePath, string noahServerNameFromEvtenoConfiguration)
        {
            // A missing Settings or ServerProfiles element or ServerName attribute makes this
            // chain throw, and SendData's catch absorbs it.
            var lastUsedProfile = XDocument.Load(filePath)
                    .Element("Settings")
                    .Element("ServerProfiles")
                    .Elements("Profile")
                    .FirstOrDefault(
                        p => IsNoahServerNameTheSameAsInEvtenoConfiguration(
                            p.Attribute("ServerName").Value,
                            noahServerNameFromEvtenoConfiguration))
                    ?.Attribute("LastUsedProfile")
                    ?.Value;

            // When the matching profile is the last used one, the configured name is returned
            // rather than the profile's own ServerName value; any other case gives an empty
            // string.
            if (lastUsedProfile?.ToUpperInvariant() == "TRUE")
            {
                return noahServerNameFromEvtenoConfiguration;
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns an empty serial into null; any other value is returned unchanged.
        /// </summary>
        private static string ConvertSerialNumber(string serial)
        {
            if (string.IsNullOrEmpty(serial))
            {
                return null;
            }

            return serial;
        }
    }
}
