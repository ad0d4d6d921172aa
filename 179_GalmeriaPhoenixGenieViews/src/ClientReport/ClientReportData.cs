/*
 * Builds the display model of a client report from a fitting session. Initialize must run first:
 * it reads the input, switches to the target session copy for a transfer-settings report, loads
 * trimmers and clinical data once, and then fills one Sideable section per report area for each
 * side in the instrument selection. The Left/Right properties read those sections live, so
 * consumers see data only after Initialize and the optional InitializeCros or InitializeMedical
 * passes, which reuse the session id, locale and transfer details that Initialize stores. In a
 * transfer-settings report, a row is wrapped in an emphasis format when its trimmer path is not
 * among the transferred paths or its value differs from the source session. Program rows are built
 * by a ClientReportProgramData from the same trimmer arrays.
 */
namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
    using Galmeria.Phoenix.BusinessLogic.ClientManager;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
    using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
    using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.BusinessLogic.ResponseManager;
    using Galmeria.Phoenix.BusinessLogic.SessionManager;
    using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
    using Galmeria.Phoenix.CommonUI.Support.LocalControls;
    using Galmeria.Phoenix.CommonUI.Support.Personalization;
    using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.ComponentConfiguration;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core.Utilities;
    using Galmeria.Phoenix.GenieViews.ClientProfileAgeGroup;
    using Galmeria.Phoenix.GenieViews.TransferSettingWizard;
    using AcousticOption = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticOption; // 191's, as the acoustics manager hands them out
    using AcousticType = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticType; // 191's, as the acoustics manager hands them out
    using RealEarDataOrigin = Galmeria.Phoenix.BusinessLogic.RealEarDataOrigin; // the origin 200's ClientRECDData/ClientREUGData carry (174 holds another)

    /// <summary>
    /// Exported under both the concrete type and IClientReportData with IsSingleton set to false.
    /// Each instance gathers report state as it runs: Initialize appends to programs and
    /// programHeaders, and every section field is filled in place. Resolving a fresh instance per
    /// report keeps that state separate.
    /// </summary>
    [Export(new[] { typeof(ClientReportData), typeof(IClientReportData) }, IsSingleton = false)]
    public class ClientReportData : IClientReportData
    {
        // Trimmer path patterns that Initialize expands through QueryTrimmerPaths before reading
        // every match in a single GetTrimmers call. The resulting array feeds the button, tap,
        // indicator, instrument setup, memory and auto phone rows, and the program factory. Each
        // helper then picks its own trimmers by parameter set, parameter or side. Adding a row
        // that reads a new trimmer therefore also needs a pattern here that matches its path;
        // otherwise the lookup finds nothing and the row is silently left out.
        private static readonly string[] TrimmerQueries =
        {
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "ProgramChangeOnOff"),
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "VolumeControlOnOff"),
            TrimmerPath.Create(SystemPart.Binaural, null, "Technical", "VolumeControlOnOffTechnical"),
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "MuteOnOff"),
            TrimmerPath.Create(SystemPart.Binaural, null, "LocalControl", "CallControlOnOff"),

            TrimmerPath.Create(SystemPart.Binaural, null, "IndicatorGeneral"),
            TrimmerPath.Create(SystemPart.Binaural, null, "EndUserSettings"),

            TrimmerPath.Create(SystemPart.Binaural, null, "IndicatorVisual"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "AntiFeedback", "AntiFeedbackFMSwitch"),
            TrimmerPath.Create(SystemPart.Binaural, null, "AdaptationManager", "StartStep"),
            TrimmerPath.Create(SystemPart.Binaural, null, "DataLoggingAndLearning"),

            TrimmerPath.Create(SystemPart.Monaural, null, "NoiseSuppression"),
            TrimmerPath.Create(SystemPart.Binaural, null, "NoiseSuppression"),
            TrimmerPath.Create(SystemPart.Binaural, null, "AuxDetection"),
            TrimmerPath.CreateBinaural(SystemPart.Monaural, "InputSourceGlobal", "GlobalPhoneProgramAttenuation"),
            TrimmerPath.CreateBinaural(SystemPart.Monaural, "Binaural", "BinauralBroadbandOnOff"),
            TrimmerPath.CreateBinaural(SystemPart.Monaural, null, "NoiseReduction"),
            TrimmerPath.CreateBinaural(SystemPart.Monaural, null, "Tinnitus", "NoiseType"),
            TrimmerPath.CreateBinaural(SystemPart.Monaural, null, "BinauralProcessing", "BinauralNoiseManagement"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "FrequencyLowering", null)
        };

        // Patterns for matrix-valued trimmers, expanded and read the same way as TrimmerQueries
        // but through GetMatrixTrimmers. Only the VolumeControlRangeHCP entry is read directly in
        // this class, in the button section. The rest are handed to the program data factory
        // together with the plain trimmers.
        private static readonly string[] MatrixTrimmerQueries =
        {
            TrimmerPath.Create(SystemPart.Binaural, null, null, "Gain", "Gain"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "Gain", "MPO"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "Gain", "Compression"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "VolumeControl", "ReserveGain"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "Tinnitus", "OverallVolume"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "Tinnitus", "MaxWearingTime"),
            TrimmerPath.Create(SystemPart.Binaural, null, null, "Tinnitus", "MaxWearingTimeMaxVC"),
            TrimmerPath.CreateBinaural(SystemPart.Monaural, "VolumeControl", "VolumeControlRangeHCP")
        };

        // Context name handed to the sorting service in GetAcousticsData. The options are ordered
        // under this context by the string form of their AcousticType.
        private const string AcousticsTypeSortingContext = "AcousticsType";
        // Appended to keys built from values. For example, an experience value E gives
        // "String.Common.ClientExperience.E.Label", and an attenuation value A gives
        // "String.ClientReport.InstrumentData.AutoPhoneReduction.A.Label".
        private const string LabelSuffix = ".Label";
        // Description keys for on/off rows. The tonal and spoken variants are chosen only by
        // AddAudibleIndicatorRow, for the raw values "enable_tonal", "disable_tonal",
        // "enable_spoken" and "disable_spoken".
        private const string OnLabelKey = "String.Reports.On.Label";
        private const string OffLabelKey = "String.Reports.Off.Label";
        private const string OnTonalLabelKey = "String.Reports.On.Tonal.Label";
        private const string OnSpokenLabelKey = "String.Reports.On.Spoken.Label";
        private const string OffTonalLabelKey = "String.Reports.Off.Tonal.Label";
        private const string OffSpokenLabelKey = "String.Reports.Off.Spoken.Label";

        // Services are held as Lazy wrappers, so none is resolved until its Value is first read.
        // The constructor does no work, and a service is created only if a code path that needs it
        // actually runs.
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IAggregatedResponseValues> aggregatedResponseValues;
        private readonly Lazy<IOfficeSessionManager> sessionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly AudiogramDataProvider.Factory audiogramDataProviderFactory;
        private readonly Lazy<ILogging<ClientReportData>> logging;
        private readonly Lazy<ITransferSettingsReportDataStorage> transferSettingsReportDataStorage;
        private readonly Lazy<ITransferSettingsManager> transferSettingsManager;
        private readonly Lazy<IAgeHelper> ageHelper;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IQueryEndUserSettings> queryEndUserSettings;
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitManager;
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ILocalControlsSupport> localControlsSupport;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        // Set only by InitializeTransferSettingsReport and null in a fitting report. Every read of
        // SourceSessionCopyId sits behind an IsTransferSettingsReport check or behind the null
        // guard in CreateTransferDateRow.
        protected TransferSettingsOperationDetailsForReport MostRecentTransferSettingsOperationDetails;
        // Trimmer paths that the transfer actually carried over. It stays null in a fitting
        // report, which makes ApplyTransferStatusEmphasisIfNeeded return without change. It is
        // also passed into the program data input so program rows can use the same test.
        private HashSet<string> transferSettingsResultTrimmerPaths;
        // Copied from the input at the start of Initialize. Every label, format and emphasis
        // lookup below reads this field, so code that runs before Initialize resolves strings with
        // a null locale.
        private string locale;
        private readonly ClientReportInput input;
        private readonly ClientReportProgramData.Factory clientReportProgramDataFactory;

        // Audible indicator parameters in the order their rows appear. AddIndicatorRow skips any
        // name for which no trimmer is found in the primary or fallback list, so a name here
        // produces no row when the instrument lacks it.
        private readonly string[] audibleIndicatorTrimmerNames =
        {
            "StartupBeepOnOff",
            "ShutdownBeepOnOff",
            "ProgramChangeBeepOnOff",
            "BatteryPreWarningBeepOnOff",
            "BatteryFinalWarningBeepOnOff",
            "BatteryWarning20PercentOnOff",
            "BatteryWarning30PercentOnOff",
            "BatteryStartupPackageOnOff",
            "VolumeControlLimitOnOff",
            "VolumeControlClickOnOff",
            "PreferredVolumeControlOnOff",
            "TinnitusVolumeControlClickOnOff",
            "TinnitusVolumeControlLimitOnOff",
            "TinnitusPreferredVolumeControlOnOff",
            "MuteToneOnOff",
            "ErrorModeBeepAvailable",
            "AnswerCallBeepOnOff",
            "DeclineEndCallBeepOnOff"
        };

        // One Sideable per report section, filled side by side through Assign or direct Left/Right
        // writes during the per-side loop. A side missing from the instrument selection is never
        // written, so its property returns whatever the Sideable holds by default.
        private readonly Sideable<HierarchicalUIData> clientInformationGrouped = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> personalizations = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> audibleIndicators = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> visualIndicators = new Sideable<HierarchicalUIData>();
        protected readonly Sideable<HierarchicalUIData> InstrumentsBasicData = new Sideable<HierarchicalUIData>();
        // A single section shared by both sides, filled only by InitializeActData when
        // ShouldActSessionBeDisplayed is true. Otherwise it remains an empty HierarchicalUIData.
        protected readonly HierarchicalUIData AudibleContrastThresholdDataObject = new HierarchicalUIData();
        protected readonly Sideable<HierarchicalUIData> InstrumentsBasicDataSourceSession = new Sideable<HierarchicalUIData>();
        // Not readonly because InitializeMedical replaces it with null.
        private Sideable<HierarchicalUIData> acoustics = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> acousticsSourceSession = new Sideable<HierarchicalUIData>();
        protected readonly Sideable<HierarchicalUIData> Buttons = new Sideable<HierarchicalUIData>();
        protected readonly Sideable<HierarchicalUIData> Tap = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> instrumentSetup = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> memory = new Sideable<HierarchicalUIData>();
        private readonly Sideable<HierarchicalUIData> autoPhone = new Sideable<HierarchicalUIData>();
        // Per side, one grid with a frequency header row and a RECD row and a REUG row, built by
        // InitializeRealEarData.
        private readonly Sideable<ClientReportGridData> realEarData = new Sideable<ClientReportGridData>();
        // Both sides are created up front because InitializeClientInformation adds to Left and
        // Right directly instead of assigning them. The Right list receives the care professional
        // and session date rows. The Left list receives client number and client name.
        private readonly Sideable<UICollection<UIDataItem>> programHeaders = new Sideable<UICollection<UIDataItem>>
                                                                                   {
                                                                                       Left = new UICollection<UIDataItem>(),
                                                                                       Right = new UICollection<UIDataItem>()
                                                                                   };

        // Filled only by InitializeMedical, one hearing-loss item per side.
        private Sideable<HierarchicalUIData> audiogramData = new Sideable<HierarchicalUIData>();
        // Receives the program sections produced by the program data factory at the end of
        // Initialize.
        private readonly UICollection<ClientReportPrograms> programs = new UICollection<ClientReportPrograms>();

        // Factory signature used by the composition container to create a report model for a given
        // ClientReportInput. The dependencies are supplied by the importing constructor.
        [ImportingFactory]
        public delegate IClientReportData Factory(ClientReportInput input);

        // Audiograms are hidden in a transfer-settings report and shown otherwise.
        public bool ShowAudiograms => !this.input.IsTransferSettingsReport;

        // Each Left/Right pair reads a Sideable field at access time. The values therefore reflect
        // only what Initialize, InitializeCros or InitializeMedical has written so far.
        public HierarchicalUIData LeftClientInformationGroup => this.clientInformationGrouped.Left;

        public HierarchicalUIData RightClientInformationGroup => this.clientInformationGrouped.Right;

        public HierarchicalUIData LeftPersonalization => this.personalizations.Left;

        public HierarchicalUIData RightPersonalization => this.personalizations.Right;

        public HierarchicalUIData LeftAudibleIndicators => this.audibleIndicators.Left;

        public HierarchicalUIData RightAudibleIndicators => this.audibleIndicators.Right;

        public HierarchicalUIData LeftVisualIndicators => this.visualIndicators.Left;

        public HierarchicalUIData RightVisualIndicators => this.visualIndicators.Right;

        public HierarchicalUIData LeftInstrumentBasicData => this.InstrumentsBasicData.Left;

        public HierarchicalUIData RightInstrumentBasicData => this.InstrumentsBasicData.Right;

        public HierarchicalUIData AudibleContrastThresholdData => this.AudibleContrastThresholdDataObject;

        public HierarchicalUIData LeftInstrumentBasicDataSourceSession => this.InstrumentsBasicDataSourceSession.Left;

        public HierarchicalUIData RightInstrumentBasicDataSourceSession => this.InstrumentsBasicDataSourceSession.Right;

        // The acoustics getters are virtual so a derived report can supply its own sections in
        // place of the fields.
        public virtual HierarchicalUIData RightInstrumentAcoustics => this.acoustics.Right;

        public virtual HierarchicalUIData LeftInstrumentAcoustics => this.acoustics.Left;

        public virtual HierarchicalUIData RightInstrumentAcousticsSourceSession => this.acousticsSourceSession.Right;

        public virtual HierarchicalUIData LeftInstrumentAcousticsSourceSession => this.acousticsSourceSession.Left;

        public HierarchicalUIData RightInstrumentButtons => this.Buttons.Right;

        public HierarchicalUIData LeftInstrumentButtons => this.Buttons.Left;

        public HierarchicalUIData RightInstrumentTap => this.Tap.Right;

        public HierarchicalUIData LeftInstrumentTap => this.Tap.Left;

        public HierarchicalUIData RightInstrumentSetup => this.instrumentSetup.Right;

        public HierarchicalUIData LeftInstrumentSetup => this.instrumentSetup.Left;

        public HierarchicalUIData RightInstrumentMemory => this.memory.Right;

        public HierarchicalUIData LeftInstrumentMemory => this.memory.Left;

        public HierarchicalUIData RightInstrumentAutoPhone => this.autoPhone.Right;

        public HierarchicalUIData LeftInstrumentAutoPhone => this.autoPhone.Left;

        public ClientReportGridData LeftRealEarData => this.realEarData.Left;

        public ClientReportGridData RightRealEarData => this.realEarData.Right;

        public IEnumerable<UIDataItem> LeftProgramHeaders => this.programHeaders.Left;

        public IEnumerable<UIDataItem> RightProgramHeaders => this.programHeaders.Right;

        // Rewritten with both sides on every InitializeInstrumentSetupData call. Both sides are
        // computed from the same side-independent in-situ query, so the last call leaves the same
        // result as the first.
        public Sideable<UIDataItem> AudiogramHeader { get; set; }

        public virtual HierarchicalUIData RightInstrumentAudiogram => this.audiogramData.Right;

        public virtual HierarchicalUIData LeftInstrumentAudiogram => this.audiogramData.Left;

        public IEnumerable<ClientReportPrograms> Programs => this.programs;

        // Created by InitializeClientInformation as the flat list of all client rows. The grouped
        // Left and Right sections hold the same items split by column.
        public HierarchicalUIData ClientInformation { get; protected set; }

        // Overwritten by Initialize from the input. In a transfer-settings report it is then
        // replaced again with the target session copy id, which every later trimmer and clinical
        // lookup uses.
        public string FittingSessionId { get; set; }

        public bool ShowBcInclusionInfo { get; set; }

        public string Title { get; set; }

        // Starts as the thread's culture and is replaced in Initialize by the culture named in the
        // input locale, when one is given and valid. Name, OSPL90, real-ear and program formatting
        // use it.
        protected CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentCulture;

        // Only stores its arguments. All data gathering waits for Initialize, so constructing an
        // instance resolves none of the lazy services.
        [ImportingConstructor]
        public ClientReportData(
            ClientReportInput input,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IAggregatedResponseValues> aggregatedResponseValues,
            Lazy<IOfficeSessionManager> sessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<ITransferSettingsReportDataStorage> transferSettingsReportDataStorage,
            Lazy<ITransferSettingsManager> transferSettingsManager,
            Lazy<IAgeHelper> ageHelper,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IQueryEndUserSettings> queryEndUserSettings,
            Lazy<IFeedbackLimitManager> feedbackLimitManager,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,
            Lazy<ILogging<ClientReportData>> logging,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<ISortingService> sortingService,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<ICROSSupport> crosSupport,
            ClientReportProgramData.Factory clientReportProgramDataFactory,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
        {
            this.input = input;
            this.clientManager = clientManager;
            this.clinicalDataManager = clinicalDataManager;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.aggregatedResponseValues = aggregatedResponseValues;
            this.sessionManager = sessionManager;
            this.fittingSupport = fittingSupport;
            this.trimmerManager = trimmerManager;
            this.stringResolver = stringResolver;
            this.audiogramDataProviderFactory = audiogramDataProviderFactory;
            this.logging = logging;
            this.transferSettingsReportDataStorage = transferSettingsReportDataStorage;
            this.transferSettingsManager = transferSettingsManager;
            this.ageHelper = ageHelper;
            this.selectionSupport = selectionSupport;
            this.queryEndUserSettings = queryEndUserSettings;
            this.feedbackLimitManager = feedbackLimitManager;
            this.acousticsManager = acousticsManager;
            this.sortingService = sortingService;
            this.localControlsSupport = localControlsSupport;
            this.crosSupport = crosSupport;
            this.clientReportProgramDataFactory = clientReportProgramDataFactory;
            this.featureToggles = featureToggles;
        }

        // Set by Initialize. A transfer-settings report gets the target-instrument section title;
        // a fitting report gets the standard instrument data title.
        public string InstrumentDataHeader { get; private set; }

        public void Initialize()
        {
            // Locale, session id and culture must be set before anything else, because every
            // string lookup and format below reads them.
            this.locale = this.input.Locale;
            this.FittingSessionId = this.input.FittingSessionId;
            this.CurrentCulture = this.GetReportsCurrentCulture(this.input.Locale);

            // The transfer branch must run before trimmers and clinical data are read, because it
            // switches FittingSessionId to the target session copy. It also throws when no
            // transfer has been run.
            if (this.input.IsTransferSettingsReport)
            {
                this.InitializeTransferSettingsReport();
            }
            else
            {
                this.InstrumentDataHeader = this.stringResolver.Value.GetString("String.ClientReport.InstrumentData.SectionTitle", this.locale);
            }

            Sideable<InstrumentKey> instrumentSelectionSnapshot = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.FittingSessionId);
            // The source-session snapshot exists only in a transfer-settings report. In a fitting
            // report it is null, and the per-side call passes null for the source key.
            Sideable<InstrumentKey> instrumentSelectionSnapshotSourceSession = this.input.IsTransferSettingsReport ? this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId) : null;

            // Each pattern may match several concrete paths. SelectMany flattens them so a single
            // GetTrimmers call reads all values.
            var trimmerPaths = TrimmerQueries.SelectMany(q => this.trimmerManager.Value.QueryTrimmerPaths(this.FittingSessionId, q)).ToArray();
            Trimmer[] trimmers = this.trimmerManager.Value.GetTrimmers(this.FittingSessionId, trimmerPaths);

            var matrixTrimmerPaths = MatrixTrimmerQueries.SelectMany(q => this.trimmerManager.Value.QueryTrimmerPaths(this.FittingSessionId, q)).ToArray();
            MatrixTrimmer[] matrixTrimmers = this.trimmerManager.Value.GetMatrixTrimmers(this.FittingSessionId, matrixTrimmerPaths);

            // Real-ear data is fetched only when it will be shown. The empty Sideable in the other
            // case is never dereferenced, because InitializeRealEarData returns at once when
            // ShowRealEarData is false.
            Sideable<ClientRECDData> recdData = this.input.ShowRealEarData ? this.clinicalDataManager.Value.GetClientRECDData(this.FittingSessionId) : new Sideable<ClientRECDData>();
            Sideable<ClientREUGData> reugData = this.input.ShowRealEarData ? this.clinicalDataManager.Value.GetClientREUGData(this.FittingSessionId, true) : new Sideable<ClientREUGData>();

            BasicPersonalProfile basicPersonalProfile = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.FittingSessionId);

            // Client and session summaries are loaded only when the fitting support has a client
            // id. With no client, officeClient is null and the client rows fall back to empty text
            // or the default age.
            OfficeClientSummary officeClient = this.fittingSupport.Value.ClientId != null ? this.clientManager.Value.LoadClientSummary(this.fittingSupport.Value.ClientId) : null;
            OfficeSessionSummary session = null;
            OfficeClientSessionSummary clientSession = this.fittingSupport.Value.ClientId != null ? this.sessionManager.Value.LoadClientSessionSummary(this.fittingSupport.Value.ClientId) : null;

            // A session summary exists only when the client has an active session id. Without one,
            // the session date row uses the current time.
            if (clientSession != null && clientSession.ActiveSessionId != null)
            {
                session = this.sessionManager.Value.LoadSessionSummary(clientSession.ActiveSessionId);
            }

            // A transfer-settings report derives the age from the birth date, or the helper's
            // default when no client is loaded. A fitting report takes it from the personal
            // profile. The value drives the age row and the 96-month real-ear rule.
            var clientAgeInMonths = this.input.IsTransferSettingsReport ? this.CalculateAgeInMonths(officeClient) : basicPersonalProfile.AgeInMonths;

            this.InitializeClientInformation(officeClient, session, clientAgeInMonths);

            // OSPL90 is requested once for all present sides, and each side's value is handed to
            // its instrument section.
            var fittedOSPL90 = this.aggregatedResponseValues.Value.GetFittedOSPL90(this.FittingSessionId, instrumentSelectionSnapshot.StrictSides().ToArray());

            // ACT data is prepared before the side loop. It sets the side-column flags from the
            // sides present in the selection rather than per iteration.
            this.InitializeActData(this.FittingSessionId, instrumentSelectionSnapshot);

            // Only sides present in the target instrument selection are visited, so sections for
            // an absent side are never written here.
            foreach (StrictSide strictSide in instrumentSelectionSnapshot.StrictSides())
            {
                this.InitializePersonalizationData(strictSide, basicPersonalProfile.Experience.Value(strictSide));
                this.InitializeInstrumentData(strictSide, instrumentSelectionSnapshot.Value(strictSide), instrumentSelectionSnapshotSourceSession != null ? instrumentSelectionSnapshotSourceSession.Value(strictSide) : null, trimmers, matrixTrimmers, fittedOSPL90.Value(strictSide));
                this.InitializeRealEarData(strictSide, clientAgeInMonths, recdData.Value(strictSide), reugData.Value(strictSide));

                // Visual and audible indicator sections appear only in a transfer-settings report.
                // A fitting report leaves them empty.
                if (this.input.IsTransferSettingsReport)
                {
                    this.InitializeVisualIndicatorsDataData(strictSide, trimmers);
                    // The SEUS variant needs both the feature toggle and an instrument generation
                    // of at least 7.2. Otherwise the audible rows are read from the
                    // IndicatorGeneral parameter set.
                    bool audibleIndicatorsOnSeusEnabled = this.featureToggles.Value.IsEnabled(FeatureName.TransferSettings_AudibleIndicators)
                                                          && InstrumentSupportsAudibleIndicatorsOnSeus(instrumentSelectionSnapshot.Value(strictSide));
                    this.InitializeAudibleIndicatorsData(strictSide, trimmers, audibleIndicatorsOnSeusEnabled);
                }
            }

            // Personalisation is treated as absent when the profile's language category is
            // NotDefined. That flag and the language-code test are passed to the program factory.
            bool hasNoPersonalizationData = basicPersonalProfile.LanguageCategory == LanguageCategoryId.NotDefined;
            bool canPersonalizeNoiseManagement = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.fittingSupport.Value.SessionId).LanguageCode != "None";

            // The program data input carries the transferred paths, which are null in a fitting
            // report, so program rows can apply the same emphasis rule.
            var programReportData = new ClientReportProgramDataInput(this.input, this.FittingSessionId, this.CurrentCulture, this.transferSettingsResultTrimmerPaths);
            IEnumerable<ClientReportPrograms> reportsPrograms = this.clientReportProgramDataFactory(programReportData)
                                                                    .CreatePrograms(trimmers, matrixTrimmers, hasNoPersonalizationData, canPersonalizeNoiseManagement);
            // AddRange appends, so the programs collection grows with every Initialize call on the
            // same instance.
            this.programs.AddRange(reportsPrograms);

            this.Title = this.input.IsTransferSettingsReport ? this.stringResolver.Value.GetString("String.ClientReport.TransferSettingsReport.Title", this.locale) : this.stringResolver.Value.GetString("String.ClientReport.FittingReport.Title", this.locale);

            // The BC inclusion note is shown only in a fitting report, and only when no BC
            // audiogram is used.
            this.ShowBcInclusionInfo = !this.input.IsTransferSettingsReport && !this.clinicalDataManager.Value.IsBCAudiogramUsed(this.fittingSupport.Value.SessionId);
        }

        // Resolves the report culture from the locale name. A null locale keeps the thread's
        // culture. An unknown name makes GetCultureInfo throw CultureNotFoundException, which is
        // logged as a warning and also falls back to the thread's culture, so report creation
        // continues. For example, "da-DK" returns that culture.
        private CultureInfo GetReportsCurrentCulture(string locale)
        {
            CultureInfo currentCulture = CultureInfo.CurrentCulture;

            if (locale != null)
            {
                try
                {
                    currentCulture = CultureInfo.GetCultureInfo(locale);
                }
                catch (CultureNotFoundException ex)
                {
                    this.logging.Value.Warn(string.Format(CultureInfo.InvariantCulture, "Invalid culture info: {0}", locale), ex);
                }
            }

            return currentCulture;
        }

        // Reads the details of the last transfer stored in the active fitting session and throws
        // ActionNotSupportedException when there are none. A transfer must therefore run before
        // this report. From here on the report reads the target session copy, while the source
        // copy is used only for comparisons. The transferred trimmer paths of all features are
        // collected into a set for the emphasis checks.
        private void InitializeTransferSettingsReport()
        {
            this.MostRecentTransferSettingsOperationDetails = this.transferSettingsReportDataStorage.Value.ReadTransferOperationDetailsFromSession(this.input.ActiveFittingSessionId)
                                                              ?? throw new ActionNotSupportedException("Transfer Settings Report Require Transfer to be run beforehand");

            this.FittingSessionId = this.MostRecentTransferSettingsOperationDetails.TargetSessionCopyId;

            this.InstrumentDataHeader = this.stringResolver.Value
                .GetString("String.ClientReport.TargetInstrumentData.SectionTitle", this.locale);

            this.transferSettingsResultTrimmerPaths = new HashSet<string>(
                this.transferSettingsManager.Value.GetTransferSettingsResult(
                        this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId,
                        this.MostRecentTransferSettingsOperationDetails.TargetSessionCopyId, TransferSettingsWizardModule.ConfigurationFileNames)
                    .TransferredFeatures.SelectMany(x => x.TransferredTrimmerPaths));
        }

        // Builds the button section with the plain-trimmer overload, then adds two extras. In a
        // transfer report the shutdown row may be emphasized. The volume-control range row is
        // appended whenever the matrix trimmer has a value. It returns null, adding nothing, when
        // the side has neither a push button nor a volume control.
        private HierarchicalUIData InitializeButtonSideData(Trimmer[] trimmers, MatrixTrimmer[] matrixTrimmers, InstrumentKey instrumentKey, StrictSide side, string locale, Action<UIDataItem, string> itemPostProcessAction = null)
        {
            HierarchicalUIData buttonSideData = this.InitializeButtonSideData(trimmers, instrumentKey, side, locale, itemPostProcessAction);

            if (buttonSideData != null)
            {
                if (this.input.IsTransferSettingsReport)
                {
                    foreach (UIDataItem item in buttonSideData.Items)
                    {
                        // The shutdown row is added without a post-process action, so it gets no
                        // path-based emphasis. Instead, it is emphasized here when the source
                        // instrument on this side would not show shutdown, that is, when the
                        // source instrument is not rechargeable.
                        if (item.LabelKey == "String.Reports.InstrumentData.Shutdown.Label"
                            && !this.ShouldShowShutdownButton(
                                this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId).Value(side)))
                        {
                            this.EmphasizeItem(item);
                        }
                    }
                }

                // The match checks only parameter set and parameter, not side. The first matching
                // matrix trimmer in the array therefore serves whichever side is being built.
                MatrixTrimmer reserveGainTrimmer = matrixTrimmers.FirstOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.ParameterSet) == "VolumeControl"
                                                                            && TrimmerPath.GetPart(t.Path, TrimmerPathKey.Parameter) == "VolumeControlRangeHCP");

                if (reserveGainTrimmer?.Value != null)
                {
                    // Row 0 supplies both format arguments, column 0 as the minimum and column 1
                    // as the maximum. A first row of {4, 12} gives the format arguments 4 and 12.
                    // string.Format without a culture formats them with the thread's culture.
                    var volumeControlRangeHcp = string.Format(this.stringResolver.Value.GetString("String.Reports.InstrumentData.VolumeControl.VolumeControlRangeHCP.Format(MinValue.MaxValue)", this.locale), reserveGainTrimmer.Value[0][0], reserveGainTrimmer.Value[0][1]);
                    var uiItem = new UIDataItem
                                 {
                                     LabelKey = "String.Reports.InstrumentData.VolumeControl.VolumeControlRangeHCP.Label",
                                     Locale = this.locale,
                                     Description = volumeControlRangeHcp
                                 };
                    // Emphasis is decided by whether the Technical
                    // VolumeControlRangeHCPForTransferSettings path is among the transferred
                    // paths, not by the matrix trimmer's own path.
                    this.ApplyTransferStatusEmphasisIfNeeded(uiItem, TrimmerPath.CreateBinaural(SystemPart.Monaural, "Technical", "VolumeControlRangeHCPForTransferSettings"));

                    buttonSideData.Items.Add(uiItem);
                }
            }

            return buttonSideData;
        }

        // Each row goes into the flat ClientInformation list and into one column of the grouped
        // sections, and some rows also become program headers. The right column gets care
        // professional, session date, transfer date (transfer reports only) and client number. The
        // left column gets name, birthday and age. Client number is grouped on the right but used
        // as a left program header.
        private void InitializeClientInformation(OfficeClientSummary client, OfficeSessionSummary session, int clientAgeInMonths)
        {
            this.clientInformationGrouped.Left = new HierarchicalUIData();
            this.clientInformationGrouped.Right = new HierarchicalUIData();
            this.ClientInformation = new HierarchicalUIData { LabelKey = "String.ClientReport.ClientInformation.Header", Locale = this.locale };

            var uiDataItem = new UIDataItem
                             {
                                 LabelKey = "String.ClientReport.ClientInformation.HearingCareProfessional.Label",
                                 Locale = this.locale,
                                 Description = this.fittingSupport.Value.ActiveUserName ?? string.Empty
                             };
            this.ClientInformation.Items.Add(uiDataItem);
            this.programHeaders.Right.Add(uiDataItem);
            this.clientInformationGrouped.Right.Items.Add(uiDataItem);

            // With no active session summary, the current local time is shown as the session date.
            var sessionDate = session?.CreationDate ?? DateTime.Now;
            uiDataItem = new UIDataItem
                         {
                             LabelKey = "String.ClientReport.ClientInformation.SessionDate.Label",
                             Locale = this.locale,
                             Description = this.displayDateTimeProvider.Value.ToShortDateString(sessionDate, false)
                         };
            this.ClientInformation.Items.Add(uiDataItem);
            this.programHeaders.Right.Add(uiDataItem);
            this.clientInformationGrouped.Right.Items.Add(uiDataItem);

            // The transfer date row sits between session date and client number. It is not added
            // to the program headers.
            if (this.input.IsTransferSettingsReport)
            {
                UIDataItem transferDateRow = this.CreateTransferDateRow();
                this.ClientInformation.Items.Add(transferDateRow);
                this.clientInformationGrouped.Right.Items.Add(transferDateRow);
            }

            uiDataItem = new UIDataItem
                         {
                             LabelKey = "String.ClientReport.ClientInformation.ClientNumber.Label",
                             Locale = this.locale,
                             Description = client != null ? client.ClientNumber : string.Empty
                         };
            this.ClientInformation.Items.Add(uiDataItem);
            this.programHeaders.Left.Add(uiDataItem);
            this.clientInformationGrouped.Right.Items.Add(uiDataItem);

            var clientName = string.Empty;

            // The name is formatted from the localized first-name/last-name pattern with the
            // report culture. With no client loaded it stays empty, but the row is still added.
            if (client != null)
            {
                string clientNameFormat = this.stringResolver.Value.GetString("String.ClientReport.ClientInformation.ClientName.Format(FirstName.LastName)", this.locale);
                clientName = string.Format(this.CurrentCulture, clientNameFormat, client.FirstName, client.LastName);
            }

            uiDataItem = new UIDataItem
                         {
                             LabelKey = "String.ClientReport.ClientInformation.ClientName.Label",
                             Locale = this.locale,
                             Description = clientName,
                             Id = "ClientName"
                         };
            this.ClientInformation.Items.Add(uiDataItem);
            this.programHeaders.Left.Add(uiDataItem);
            this.clientInformationGrouped.Left.Items.Add(uiDataItem);

            // The birthday is left empty when no client is loaded or when the birth date equals
            // the DateConstants.Unspecified marker.
            uiDataItem = new UIDataItem
                         {
                             LabelKey = "String.ClientReport.ClientInformation.Birthday.Label",
                             Locale = this.locale,
                             Description = client != null && !client.BirthDate.Equals(DateConstants.Unspecified) ? this.displayDateTimeProvider.Value.ToShortDateString(client.BirthDate, false) : string.Empty
                         };
            this.ClientInformation.Items.Add(uiDataItem);
            this.clientInformationGrouped.Left.Items.Add(uiDataItem);

            uiDataItem = new UIDataItem
                         {
                             LabelKey = "String.ClientReport.ClientInformation.Age.Label",
                             Locale = this.locale,
                             Description = PersonalProfileAgeGroupDefinition.GetLocalizedClientAgeName(clientAgeInMonths, this.locale)
                         };
            this.ClientInformation.Items.Add(uiDataItem);
            this.clientInformationGrouped.Left.Items.Add(uiDataItem);
        }

        // Combines the transfer's short date and time, both taken from the stored value in the
        // user's system time zone, into one localized "date time" string. It is valid only in a
        // transfer-settings report and throws InvalidOperationException when no transfer details
        // are loaded.
        private UIDataItem CreateTransferDateRow()
        {
            if (this.MostRecentTransferSettingsOperationDetails == null)
            {
                throw new InvalidOperationException("The method can only be called in context of a Transfer Settings report.");
            }

            var transferDateTimeInUsersSystemsTimeZone = this.MostRecentTransferSettingsOperationDetails.TransferTimeInUsersSystemsTimeZone;
            var transferDate = this.displayDateTimeProvider.Value.ToShortDateString(transferDateTimeInUsersSystemsTimeZone, false);
            var transferTime = this.displayDateTimeProvider.Value.ToTimeString(transferDateTimeInUsersSystemsTimeZone);
            var transferDateItem = new UIDataItem
                                   {
                                       LabelKey = "String.ClientReport.ClientInformation.TransferDate.Label",
                                       Locale = this.locale,
                                       Description = string.Format(this.stringResolver.Value.GetString("String.ClientReport.TransferSettingsDate.Format(Date.Time)", this.locale), transferDate, transferTime)
                                   };
            return transferDateItem;
        }

        // Both flags are set only by InitializeActData. "Expanded over two sides" needs both
        // sides, and the side-column layout needs exactly one, which is why XOR is used. With only
        // a left instrument, Left is true and Right is false: ShowActSectionAsSideColumn is true
        // and this property is false. Each read re-queries clinical data through
        // ShouldActSessionBeDisplayed.
        public bool ShowActSectionAsExpandedColumn2Sides => this.ShouldActSessionBeDisplayed(this.FittingSessionId) && this.ShowActSectionAsSideColumnLeft && this.ShowActSectionAsSideColumnRight;

        public bool ShowActSectionAsSideColumn => this.ShouldActSessionBeDisplayed(this.FittingSessionId) && (this.ShowActSectionAsSideColumnLeft ^ this.ShowActSectionAsSideColumnRight);

        public bool ShowActSectionAsSideColumnLeft { get; private set; }

        public bool ShowActSectionAsSideColumnRight { get; private set; }

        // Returns an empty string when ACT is not displayed or has no value. Otherwise the
        // converter maps the numeric value to a severity label key, and value and resolved
        // severity text fill the "Value.Severity" format.
        private string ActValueFormatLabel(string fittingSessionId)
        {
            if (!this.ShouldActSessionBeDisplayed(fittingSessionId))
            {
                return string.Empty;
            }

            double? actValue = this.clinicalDataManager.Value.GetAudibleContrastThresholdValue(this.FittingSessionId);

            if (!actValue.HasValue)
            {
                return string.Empty;
            }

            var actSeverityLabelKey = PersonalizationActSeverityConverter.ToClientReportLabelKey(PersonalizationActSeverityConverter.FromValue(actValue.Value));
            var actSeverity = this.stringResolver.Value.GetString(actSeverityLabelKey, this.locale);
            return string.Format(this.stringResolver.Value.GetString("String.ClientReport.Act.ActValue.Format(Value.Severity)", this.locale), actValue.Value, actSeverity);
        }

        // ACT is never shown in a transfer-settings report, for an empty session id, or when the
        // input turns it off. Otherwise it needs both a stored ACT value and Act as the selected
        // personalization method. The method is virtual so derived reports can change the rule.
        protected virtual bool ShouldActSessionBeDisplayed(string fittingSessionId)
        {
            if (string.IsNullOrEmpty(fittingSessionId) || this.input.IsTransferSettingsReport)
            {
                return false;
            }

            if (!this.input.ShowAct)
            {
                return false;
            }

            double? actValue = this.clinicalDataManager.Value.GetAudibleContrastThresholdValue(this.FittingSessionId);
            PersonalizationMethod personalizationMethodSelected = this.clinicalDataManager.Value.GetSelectedPersonalizationMethod(this.FittingSessionId);

            return actValue.HasValue && PersonalizationMethod.Act == personalizationMethodSelected;
        }

        // Returns early, leaving both side flags false and the ACT section empty, when ACT is not
        // displayed. The header and row use resolved strings through Label, not LabelKey, and the
        // row text comes from ActValueFormatLabel.
        protected void InitializeActData(string fittingSessionId, Sideable<InstrumentKey> sides)
        {
            if (!this.ShouldActSessionBeDisplayed(fittingSessionId))
            {
                return;
            }

            this.ShowActSectionAsSideColumnLeft = sides.HasSide(StrictSide.Left);
            this.ShowActSectionAsSideColumnRight = sides.HasSide(StrictSide.Right);

            this.AudibleContrastThresholdData.Label = this.stringResolver.Value.GetString("String.ClientReport.Act.Header", this.locale);
            this.AudibleContrastThresholdData.Locale = this.locale;

            this.AudibleContrastThresholdData.Items.Add(
                new UIDataItem
                {
                    Label = this.stringResolver.Value.GetString("String.ClientReport.Act.ActValue.Label", this.locale),
                    Locale = this.locale,
                    Description = this.ActValueFormatLabel(fittingSessionId)
                });
        }

        // Adds one experience row per side, with the experience value's name embedded in the
        // description key. It does nothing when personalisation data is turned off. It is also
        // called from InitializeCros for the transmitter side.
        protected void InitializePersonalizationData(StrictSide strictSide, ClientExperience experience)
        {
            if (!this.input.ShowPersonalizationData)
            {
                return;
            }

            var hierarchicalUIData = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.Personalisation.Header", Locale = this.locale };
            hierarchicalUIData.Items.Add(new UIDataItem
                                         {
                                             LabelKey = "String.ClientReport.InstrumentData.Experience.Label",
                                             Locale = this.locale,
                                             DescriptionKey = "String.Common.ClientExperience." + experience + LabelSuffix
                                         });
            this.personalizations.Assign(strictSide, hierarchicalUIData);
        }

        // Visual indicator rows are taken from IndicatorVisual trimmers whose SystemSide part
        // equals the side's name, in the fixed order of the local name list. The section is
        // assigned when any such trimmer exists on the side, even if none of them matches a listed
        // name.
        protected void InitializeVisualIndicatorsDataData(StrictSide strictSide, Trimmer[] trimmers)
        {
            var hierarchicalUIData = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.VisualIndicators.Header", Locale = this.locale };
            var trimmerValues = trimmers
                                .Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.ParameterSet) == "IndicatorVisual")
                                .Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.SystemSide) == strictSide.ToString())
                                .ToArray();

            var visualIndicatorTrimmerNames = new[]
                                              {
                                                  "StartupBlinkingOnOff",
                                                  "ProgramBlinkingOnOff",
                                                  "BatteryPreWarningBlinkingOnOff",
                                                  "VolumeControlStepBlinkingOnOff",
                                                  "VolumeControlLimitBlinkingOnOff",
                                                  "PreferredVolumeControlBlinkingOnOff",
                                                  "MuteBlinkingOnOff"
                                              };

            foreach (string trimmerName in visualIndicatorTrimmerNames)
            {
                this.AddOnOffIndicatorRow(hierarchicalUIData, trimmerValues, trimmerName, "VisualIndicators");
            }

            if (trimmerValues.Length > 0)
            {
                this.visualIndicators.Assign(strictSide, hierarchicalUIData);
            }
        }

        // Chooses EndUserSettings or IndicatorGeneral as the source parameter set. When SEUS is
        // enabled, the IndicatorGeneral trimmers serve as a per-row fallback. The section is
        // assigned only when the primary list is non-empty, so with SEUS enabled a side that has
        // only IndicatorGeneral trimmers gets no audible section.
        protected void InitializeAudibleIndicatorsData(StrictSide strictSide, Trimmer[] trimmers, bool audibleIndicatorsOnSeusEnabled = false)
        {
            var hierarchicalUIData = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.AudibleIndicators.Header", Locale = this.locale };

            string audibleIndicatorUnitName = audibleIndicatorsOnSeusEnabled ? "EndUserSettings" : "IndicatorGeneral";
            var trimmerValues = trimmers
                                .Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.ParameterSet) == audibleIndicatorUnitName
                                            && TrimmerPath.GetPart(t.Path, TrimmerPathKey.SystemSide) == strictSide.ToString())
                                .ToArray();

            // Fallback if SEUS toggles parameter to be loaded are not set fallback to the old parameter set name
            var trimmerValuesFallBack = audibleIndicatorsOnSeusEnabled
                                            ? trimmers
                                              .Where(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.ParameterSet) == "IndicatorGeneral"
                                                          && TrimmerPath.GetPart(t.Path, TrimmerPathKey.SystemSide) == strictSide.ToString())
                                              .ToArray()
                                            : null;

            // Frequency and level rows come first. With SEUS they take the TonalVariant label
            // prefix, because a separate spoken level row follows.
            this.AddAudibleIndicatorSignalRow(hierarchicalUIData, trimmerValues, trimmerValuesFallBack, "IndicatorFrequency"
                                              , audibleIndicatorsOnSeusEnabled ? "AudibleIndicators.TonalVariant" : "AudibleIndicators", "Frequency");
            this.AddAudibleIndicatorSignalRow(hierarchicalUIData, trimmerValues, trimmerValuesFallBack, "IndicatorLevel"
                                              , audibleIndicatorsOnSeusEnabled ? "AudibleIndicators.TonalVariant" : "AudibleIndicators", "Level");
            if (audibleIndicatorsOnSeusEnabled)
            {
                // Spoken voice used for notifications has a static unmodifiable frequency value
                // so only level has to be presented in the Client report
                this.AddAudibleIndicatorSignalRow(hierarchicalUIData, trimmerValues, trimmerValuesFallBack, "SpokenNotificationLevel"
                                                  , "AudibleIndicators", "Level");
            }

            // One on/off row per listed name, in list order, each looked up first in the primary
            // and then in the fallback trimmers.
            foreach (string trimmerName in this.audibleIndicatorTrimmerNames)
            {
                this.AddAudibleIndicatorRow(hierarchicalUIData, trimmerValues, trimmerValuesFallBack, trimmerName, "AudibleIndicators");
            }

            if (trimmerValues.Any())
            {
                this.audibleIndicators.Assign(strictSide, hierarchicalUIData);
            }
        }

        // Finds the first trimmer whose Parameter part equals the name, trying the fallback list
        // only when the primary list has none. It adds nothing when neither list has a match. The
        // label key embeds prefix and name: prefix "AudibleIndicators" and name "MuteToneOnOff"
        // give "String.ClientReport.InstrumentData.AudibleIndicators.MuteToneOnOff.Label". The
        // post-process action receives the trimmer path for emphasis.
        private void AddIndicatorRow(IHierarchicalUIData parentUiData, IEnumerable<Trimmer> trimmers, string trimmerName, string labelPrefix
                                     , Func<string, string> descriptionKey, Action<UIDataItem, string> itemPostProcessAction = null
                                     , Trimmer[] fallbackTrimmers = null)
        {
            var trimmer = trimmers.FirstOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.Parameter) == trimmerName);
            if (trimmer == null && fallbackTrimmers != null)
            {
                trimmer = fallbackTrimmers.FirstOrDefault(t => TrimmerPath.GetPart(t.Path, TrimmerPathKey.Parameter) == trimmerName);
            }

            if (trimmer != null)
            {
                var item = new UIDataItem { LabelKey = $"String.ClientReport.InstrumentData.{labelPrefix}.{trimmerName}.Label", DescriptionKey = descriptionKey(trimmer.Value), Locale = this.locale };

                if (itemPostProcessAction != null)
                {
                    itemPostProcessAction(item, trimmer.Path);
                }

                parentUiData.Items.Add(item);
            }
        }

        // The description key ends in the trimmer value with its first letter capitalized. Prefix
        // "Level" and value "medium" give
        // "String.ClientReport.InstrumentData.IndicatorSignal.Level.Medium". A null value gives a
        // null description key, and the row is still added.
        private void AddAudibleIndicatorSignalRow(IHierarchicalUIData parentUiData, IEnumerable<Trimmer> trimmers, Trimmer[] fallbackTrimmers, string trimmerName, string labelPrefix, string valuePrefix)
        {
            this.AddIndicatorRow(
                parentUiData,
                trimmers,
                trimmerName,
                labelPrefix,
                trimmerValue => { return trimmerValue == null ? null : "String.ClientReport.InstrumentData.IndicatorSignal." + valuePrefix + "." + CapitalizeFirstLetter(trimmerValue); },
                this.ApplyTransferStatusEmphasisIfNeeded,
                fallbackTrimmers);
        }

        // Maps the six known raw values to on/off keys, including the tonal and spoken variants.
        // Any other value, including null, yields a null description key while the row is still
        // added.
        private void AddAudibleIndicatorRow(IHierarchicalUIData parentUiData,
                                            IEnumerable<Trimmer> trimmers,
                                            Trimmer[] fallbackTrimmers,
                                            string trimmerName,
                                            string labelPrefix) =>
            this.AddIndicatorRow(
                parentUiData,
                trimmers,
                trimmerName,
                labelPrefix,
                trimmerValue =>
                {
                    switch (trimmerValue)
                    {
                        case "Enable":
                            return OnLabelKey;
                        case "Disable":
                            return OffLabelKey;
                        case "enable_tonal":
                            return OnTonalLabelKey;
                        case "disable_tonal":
                            return OffTonalLabelKey;
                        case "enable_spoken":
                            return OnSpokenLabelKey;
                        case "disable_spoken":
                            return OffSpokenLabelKey;
                        default:
                            return null;
                    }
                },
                this.ApplyTransferStatusEmphasisIfNeeded,
                fallbackTrimmers);

        // Only "Enable" reads as on. Any other non-null value reads as off, and a null value gives
        // a null description key.
        private void AddOnOffIndicatorRow(IHierarchicalUIData parentUiData, IEnumerable<Trimmer> trimmers, string trimmerName, string labelPrefix) =>
            this.AddIndicatorRow(
                parentUiData,
                trimmers,
                trimmerName,
                labelPrefix,
                trimmerValue => { return trimmerValue == null ? null : trimmerValue == "Enable" ? OnLabelKey : OffLabelKey; },
                this.ApplyTransferStatusEmphasisIfNeeded);

        // For instruments that support any shared end-user settings, the EndUserSettings trimmers
        // are queried again and appended to the given array. Otherwise, or when the query finds no
        // path, the array is returned unchanged. It is called only for transfer-settings reports.
        private Trimmer[] AppendEndUserSettingsTrimmers(InstrumentKey instrumentKey, Trimmer[] trimmers)
        {
            if (!this.queryEndUserSettings.Value.IsAnySharedEndUserSettingsSupported(instrumentKey.InstrumentId))
            {
                return trimmers;
            }

            string path = TrimmerPath.Create(SystemPart.Binaural, null, "EndUserSettings");
            var paths = this.trimmerManager.Value.QueryTrimmerPaths(this.FittingSessionId, path);

            if (paths != null && paths.Any())
            {
                var endUserSettingsTrimmers = this.trimmerManager.Value.GetTrimmers(this.FittingSessionId, paths);
                return trimmers.Concat(endUserSettingsTrimmers).ToArray();
            }

            return trimmers;
        }

        // In a transfer report, builds the source instrument's basic data and acoustics first; a
        // null source key throws ArgumentException. It then builds the target's basic data,
        // acoustics, buttons, tap control, setup, memory and auto phone sections. Buttons and tap
        // are assigned only when non-null.
        private void InitializeInstrumentData(StrictSide strictSide, InstrumentKey instrumentKey, InstrumentKey instrumentKeySourceSession, Trimmer[] trimmers, MatrixTrimmer[] matrixTrimmers, FittedOSPL90 fittedOSPL90)
        {
            var instrumentNameHelper = new InstrumentNameHelper(this.stringResolver);
            string instrumentTypeName = instrumentNameHelper.GetLocalizedInstrumentName(
                instrumentKey, this.locale, withFittingLevel: this.input.ShowFittingLevel,
                withFamily: InstrumentFeatures.ShowFamilyName(instrumentKey?.Family?.Name)); // the helper's flag names; it has no RSER/FM-now or CC-data part

            if (this.input.IsTransferSettingsReport)
            {
                if (instrumentKeySourceSession == null)
                {
                    throw new ArgumentException("instrumentKeySourceSession cannot be null when using TransferSettingsReport");
                }

                string instrumentTypeNameSourceSession = instrumentNameHelper.GetLocalizedInstrumentName(
                    instrumentKeySourceSession, this.locale, withFittingLevel: this.input.ShowFittingLevel,
                    withFamily: InstrumentFeatures.ShowFamilyName(instrumentKey?.Family?.Name)); // as above

                HierarchicalUIData dataSourceSessionBasicData = this.CreateInstrumentBasicDataSection(instrumentKeySourceSession, instrumentTypeNameSourceSession, instrumentNameHelper, fittedOSPL90);
                this.InstrumentsBasicDataSourceSession.Assign(strictSide, dataSourceSessionBasicData);

                HierarchicalUIData sourceSessionAcoustics = this.CreateAcousticsDataSection(instrumentKeySourceSession, this.locale);
                this.acousticsSourceSession.Assign(strictSide, sourceSessionAcoustics);

                // Reassigns the local array only, so the extra end-user trimmers reach this side's
                // remaining sections and never the caller's array or the program factory.
                trimmers = this.AppendEndUserSettingsTrimmers(instrumentKey, trimmers);
            }

            HierarchicalUIData basicData = this.CreateInstrumentBasicDataSection(instrumentKey, instrumentTypeName, instrumentNameHelper, fittedOSPL90);
            this.InstrumentsBasicData.Assign(strictSide, basicData);

            HierarchicalUIData acousticsData = this.CreateAcousticsDataSection(instrumentKey, this.locale);
            this.acoustics.Assign(strictSide, acousticsData);

            HierarchicalUIData buttonsData = this.InitializeButtonSideData(trimmers, matrixTrimmers, instrumentKey, strictSide, this.locale, this.ApplyTransferStatusEmphasisIfNeeded);

            if (buttonsData != null)
            {
                this.Buttons.Assign(strictSide, buttonsData);
            }

            HierarchicalUIData tapData = this.InitializeTappingSideData(trimmers, strictSide, this.locale, this.ApplyTransferStatusEmphasisIfNeeded);

            if (tapData != null)
            {
                this.Tap.Assign(strictSide, tapData);
            }

            this.InitializeInstrumentSetupData(strictSide, instrumentKey, trimmers);

            var memoryHierarchicalUiData = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.Memory.Header", Locale = this.locale };
            // The memory row is always added. When TryGetSideTrimmer finds nothing, the null path
            // makes ApplyTransferStatusEmphasisIfNeeded skip emphasis, and the on/off text comes
            // from ExtractBooleanTrimmerValue.
            var dataLoggingTrimmerValue = DataLoggingTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "DataLoggingOnOff");
            var memoryItem = new UIDataItem
                             {
                                 LabelKey = "String.ClientReport.InstrumentData.Logging.Label",
                                 Locale = this.locale,
                                 DescriptionKey = DataLoggingTrimmerHelper.ExtractBooleanTrimmerValue(dataLoggingTrimmerValue, this.logging.Value) ? OnLabelKey : OffLabelKey
                             };
            this.ApplyTransferStatusEmphasisIfNeeded(memoryItem, dataLoggingTrimmerValue?.Path);
            memoryHierarchicalUiData.Items.Add(memoryItem);
            this.memory.Assign(strictSide, memoryHierarchicalUiData);

            this.InitializeAutoPhoneData(strictSide, trimmers);
        }

        // Items appear in this order: serial number, firmware, receiver serial (only with a smart
        // speaker module), battery, then OSPL90 when enabled. The battery item is computed early
        // but added after the receiver serial. Demo instruments get a badge graphic key.
        private HierarchicalUIData CreateInstrumentBasicDataSection(InstrumentKey instrumentKey, string instrumentName, InstrumentNameHelper instrumentNameHelper, FittedOSPL90 fittedOSPL90)
        {
            var hierarchicalUiData = new HierarchicalUIData { Label = instrumentName, Locale = this.locale };

            var progressGridSerialNumber = this.CreateUiDataItemForSerialNumber(instrumentKey);
            var progressGridFirmwareVersion = this.CreateUiDataItemForFirmwareVersion(instrumentKey);
            var progressGridBatteryData = this.CreateBatteryData(this.locale, instrumentKey, instrumentNameHelper);

            hierarchicalUiData.Items.Add(progressGridSerialNumber);
            hierarchicalUiData.Items.Add(progressGridFirmwareVersion);

            if (instrumentKey.SmartSpeakerModuleData != null)
            {
                hierarchicalUiData.Items.Add(this.CreateUiDataItemForReceiverSerialNumber(instrumentKey));
            }

            hierarchicalUiData.Items.Add(progressGridBatteryData);

            if (this.input.ShowOSPL90)
            {
                hierarchicalUiData.Items.Add(this.CreateUIDataItemForOspl90(fittedOSPL90));
            }

            if (instrumentKey.IsDemoFlexInstrument)
            {
                hierarchicalUiData.GraphicKey = "Style.Control.DemoManager.Badge.Label";
            }

            return hierarchicalUiData;
        }

        // An invalid value shows the not-present text. A valid value is rounded with Math.Round,
        // which by default rounds halves to the even neighbour: 112.6 gives 113, and 94.5 gives
        // 94.
        private UIDataItem CreateUIDataItemForOspl90(FittedOSPL90 fittedOSPL90)
        {
            const string resource = "String.ClientReport.FittedOSpl90.Format(Value)";

            return new UIDataItem
                   {
                       LabelKey = "String.ClientReport.FittedOSpl90.Label",
                       Locale = this.locale,
                       Description = fittedOSPL90.IsValid ? string.Format(this.CurrentCulture, this.stringResolver.Value.GetString(resource, this.locale), Math.Round(fittedOSPL90.Value)) : this.stringResolver.Value.GetString("String.ClientReport.FittedOSpl90.NotPresent", this.locale)
                   };
        }

        // An empty or null module serial number shows the localized not-present text in place of
        // the number.
        private UIDataItem CreateUiDataItemForReceiverSerialNumber(InstrumentKey instrumentKey)
        {
            var smartSpeakerModuleSerialNumber = instrumentKey.SmartSpeakerModuleData.SerialNumber;

            var description = string.IsNullOrEmpty(smartSpeakerModuleSerialNumber)
                                  ? this.stringResolver.Value.GetString("String.Common.SmartSpeakerModule.SerialNumber.NotPresent", this.locale)
                                  : smartSpeakerModuleSerialNumber;

            return new UIDataItem
                   {
                       LabelKey = "String.ClientReport.InstrumentData.SmartSpeakerModule.SerialNumber.Label",
                       Locale = this.locale,
                       Description = description
                   };
        }

        // Only a null revision shows the not-present text. An empty string is shown as it is.
        private UIDataItem CreateUiDataItemForFirmwareVersion(InstrumentKey instrumentKey)
        {
            return new UIDataItem
                   {
                       LabelKey = "String.ClientReport.InstrumentData.FirmwareVersion.Label",
                       Locale = this.locale,
                       Description = instrumentKey.SoftwareRevision ?? this.stringResolver.Value.GetString("String.Common.FirmwareVersion.NotPresent", this.locale)
                   };
        }

        // A non-empty serial number is passed through the selection support's display formatting.
        // A null or empty one shows the not-present text.
        private UIDataItem CreateUiDataItemForSerialNumber(InstrumentKey instrumentKey)
        {
            var description = !string.IsNullOrEmpty(instrumentKey.SerialNumber) ? this.selectionSupport.Value.SerialNumberForDisplay(instrumentKey.SerialNumber)
                                  : this.stringResolver.Value.GetString("String.Common.SerialNumber.NotPresent", this.locale);

            return new UIDataItem
                   {
                       LabelKey = "String.ClientReport.InstrumentData.SerialNumber.Label",
                       Locale = this.locale,
                       Description = description
                   };
        }

        // Builds the setup rows (adaptation step, telecoil, feedback limits, binaural broadband)
        // and stores them per side. It then also sets the audiogram header pair, which depends on
        // the in-situ setting and not on the trimmers.
        private void InitializeInstrumentSetupData(StrictSide strictSide, InstrumentKey instrumentKey, Trimmer[] trimmers)
        {
            var instrumentSetupHierarchical = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.InstrumentSetup.Header", Locale = this.locale };

            // Adaptation 
            if (this.input.ShowAdaptationManagerStep)
            {
                var adaptationManagerStepTrimmer = AdaptationManagerTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "StartStep");

                if (adaptationManagerStepTrimmer != null)
                {
                    // A value missing from PossibleValues gives IndexOf -1 and so shows 0. With
                    // PossibleValues {"A","B","C"} and value "B", the row shows 2.
                    var index = adaptationManagerStepTrimmer.PossibleValues.ToList().IndexOf(adaptationManagerStepTrimmer.Value) + 1; // Possible values are zero-based; the report shows steps starting at 1
                    var uiDataItem = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.AdaptationStep.Label", Locale = this.locale, Description = index };
                    this.ApplyTransferStatusEmphasisIfNeeded(uiDataItem, adaptationManagerStepTrimmer?.Path);
                    instrumentSetupHierarchical.Items.Add(uiDataItem);
                }
            }

            // Telecoil 
            if (InstrumentFeatures.HasTelecoil(instrumentKey))
            {
                var uiDataItem = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.Telecoil.Label", Locale = this.locale, DescriptionKey = "String.ClientReport.Yes.Label" };
                if (this.input.IsTransferSettingsReport && !InstrumentFeatures.HasTelecoil(this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId).Value(strictSide)))
                {
                    this.EmphasizeItem(uiDataItem);
                }

                instrumentSetupHierarchical.Items.Add(uiDataItem);
            }

            // Feedback limits
            var feedbackLimitValue = this.feedbackLimitManager.Value.GetSource(this.FittingSessionId, strictSide, ProgramSlot.ProgramChange);
            var uiDataItemFeedbackLimits = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.FeedbackLimits.Label", Locale = this.locale, DescriptionKey = "String.ClientReport.InstrumentData.FeedbackLimits." + feedbackLimitValue };
            if (this.input.IsTransferSettingsReport && feedbackLimitValue != this.feedbackLimitManager.Value.GetSource(this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId, strictSide, ProgramSlot.ProgramChange))
            {
                this.EmphasizeItem(uiDataItemFeedbackLimits);
            }

            instrumentSetupHierarchical.Items.Add(uiDataItemFeedbackLimits);

            // Binaural Broadband
            var trimmerValue = trimmers.SingleOrDefault(trimmer => TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Parameter) == "BinauralBroadbandOnOff");
            if (trimmerValue?.Value != null)
            {
                var uiDataItem = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.BinauralBroadband.Label", Locale = this.locale, DescriptionKey = (trimmerValue.Value == "Enable" ? OnLabelKey : OffLabelKey) };
                this.ApplyTransferStatusEmphasisIfNeeded(uiDataItem, trimmerValue?.Path);
                instrumentSetupHierarchical.Items.Add(uiDataItem);
            }

            if (strictSide == StrictSide.Left)
            {
                this.instrumentSetup.Left = instrumentSetupHierarchical;
            }
            else
            {
                this.instrumentSetup.Right = instrumentSetupHierarchical;
            }

            // Each side's header shows the in-situ title only when the in-situ setting is on and
            // the provider returns points for that side. Otherwise it shows the normal audiogram
            // title.
            bool useInSituAudiogram = this.clinicalDataManager.Value.GetUseInSituAudiogramSetting(this.FittingSessionId);
            var inSituProvider = this.audiogramDataProviderFactory();

            var inSituDataPoints = useInSituAudiogram ? inSituProvider.GetInSituAudiogram() : new Sideable<AudiogramPoint[]>();

            string leftHeader = inSituDataPoints.Left is not null ? "String.ClientReport.Audiogram.InSituAudiogram" : "String.ClientReport.Audiogram.NormalAudiogram";
            string rightHeader = inSituDataPoints.Right is not null ? "String.ClientReport.Audiogram.InSituAudiogram" : "String.ClientReport.Audiogram.NormalAudiogram";

            this.AudiogramHeader = new Sideable<UIDataItem>
                                   {
                                       Left = new UIDataItem
                                              {
                                                  LabelKey = leftHeader,
                                                  Locale = this.locale
                                              },
                                       Right = new UIDataItem
                                               {
                                                   LabelKey = rightHeader,
                                                   Locale = this.locale
                                               }
                                   };
        }

        // The auto phone section exists only when the AutoPhoneProgram trimmer has a value. Any
        // value other than "Off" counts as on and adds the accessory and attenuation rows when
        // their trimmers have values. Description keys embed the raw values. The attenuation
        // trimmer is looked up without a side filter, and SingleOrDefault throws if more than one
        // matches.
        private void InitializeAutoPhoneData(StrictSide strictSide, Trimmer[] trimmers)
        {
            var autoPhoneOnTrimmer = AuxDetectionTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "AutoPhoneProgram");
            if (autoPhoneOnTrimmer?.Value != null)
            {
                var autoPhoneSetupHierarchical = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.AutoPhone.Header", Locale = this.locale };
                var isAutoPhoneOn = autoPhoneOnTrimmer.Value != "Off";

                var uiDataItemAutoPhoneOnOff = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.AutoPhone.Label", Locale = this.locale, DescriptionKey = "String.ClientReport.InstrumentData.AutoPhone." + autoPhoneOnTrimmer.Value };
                this.ApplyTransferStatusEmphasisIfNeeded(uiDataItemAutoPhoneOnOff, autoPhoneOnTrimmer?.Path);
                autoPhoneSetupHierarchical.Items.Add(uiDataItemAutoPhoneOnOff);

                if (isAutoPhoneOn)
                {
                    var autoPhoneAccessoriesTrimmer = AuxDetectionTrimmerHelper.TryGetSideTrimmer(trimmers, strictSide, "AssignAutoPhoneProgram");
                    string autoPhoneAccessoriesValue = autoPhoneAccessoriesTrimmer?.Value;

                    if (autoPhoneAccessoriesValue != null)
                    {
                        var uiDataItemAutoPhoneAccessories = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.AutoPhoneBasedOn.Label", Locale = this.locale, DescriptionKey = "String.AutoPhoneAccessories.AssignAutoPhoneProgram." + autoPhoneAccessoriesValue };
                        this.ApplyTransferStatusEmphasisIfNeeded(uiDataItemAutoPhoneAccessories, autoPhoneAccessoriesTrimmer.Path);
                        autoPhoneSetupHierarchical.Items.Add(uiDataItemAutoPhoneAccessories);
                    }

                    var attenuationTrimmer = trimmers.SingleOrDefault(trimmer => TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Parameter) == "GlobalPhoneProgramAttenuation");
                    string attenuationValue = attenuationTrimmer?.Value;

                    if (attenuationValue != null)
                    {
                        var uiDataItemAutoPhoneAttenuation = new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.AutoPhoneReduction.Label", Locale = this.locale, DescriptionKey = "String.ClientReport.InstrumentData.AutoPhoneReduction." + attenuationValue + LabelSuffix };
                        this.ApplyTransferStatusEmphasisIfNeeded(uiDataItemAutoPhoneAttenuation, attenuationTrimmer?.Path);
                        autoPhoneSetupHierarchical.Items.Add(uiDataItemAutoPhoneAttenuation);
                    }
                }

                if (strictSide == StrictSide.Left)
                {
                    this.autoPhone.Left = autoPhoneSetupHierarchical;
                }
                else
                {
                    this.autoPhone.Right = autoPhoneSetupHierarchical;
                }
            }
        }

        private void InitializeRealEarData(StrictSide side, int clientAgeInMonths, ClientRECDData recdData, ClientREUGData reugData)
        {
            if (!this.input.ShowRealEarData)
            {
                return;
            }

            // Each table shows data for clients under 96 months, or when its data origin is
            // Measured. At 120 months with RECD Measured and REUG Predicted, only RECD values are
            // filled and the REUG row has blank cells. With neither table shown, the side gets no
            // grid.
            var showRecdTable = clientAgeInMonths < 96 || recdData.SelectedDataOrigin == RealEarDataOrigin.Measured;
            var showReugTable = clientAgeInMonths < 96 || reugData.SelectedDataOrigin == RealEarDataOrigin.Measured;
            if (!showRecdTable && !showReugTable)
            {
                return;
            }

            // The header names both selected data origins through localized keys, whether or not
            // the matching table shows values.
            const string headerFormat = "String.ClientReport.RecdReug.Header.Format(RecdOrigin.ReugOrigin)";

            var realEarDataItem = new ClientReportGridData
                                  {
                                      Label = string.Format(
                                          this.CurrentCulture,
                                          this.stringResolver.Value.GetString(headerFormat, this.locale),
                                          this.stringResolver.Value.GetString("String.ClientReport.RecdReug.DataOrigin." + recdData.SelectedDataOrigin, this.locale),
                                          this.stringResolver.Value.GetString("String.ClientReport.RecdReug.DataOrigin." + reugData.SelectedDataOrigin, this.locale))
                                  };

            realEarDataItem.Headers = new HierarchicalUIData { LabelKey = "String.ClientReport.RecdReug.Frequency.Header", Locale = this.locale };
            foreach (double frequency in AudiologicalConstants.Frequencies)
            {
                realEarDataItem.Headers.Items.Add(new UIDataItem { LabelKey = "String.Common.Frequency." + (int)frequency, Locale = this.locale });
            }

            var recdHierarchicalUiData = new HierarchicalUIData { LabelKey = "String.ClientReport.RecdReug.Recd.Header", Locale = this.locale };
            var recdDictionary = new Dictionary<int, string>();
            if (showRecdTable)
            {
                // Any origin other than Measured reads the predicted spectrum.
                var recdSpectrum = recdData.SelectedDataOrigin == RealEarDataOrigin.Measured ? recdData.Measured.Data : recdData.Predicted.Data;
                for (var i = 0; i < recdSpectrum.Frequencies.Length; i++)
                {
                    // Frequencies and values are truncated toward zero by the int cast, so 12.7
                    // gives "12" and -3.6 gives "-3". A later duplicate integer frequency
                    // overwrites an earlier one. Spectrum frequencies not among
                    // AudiologicalConstants.Frequencies are never shown.
                    recdDictionary[(int)recdSpectrum.Frequencies[i]] = ((int)recdSpectrum.Values[i]).ToString(this.CurrentCulture);
                }
            }

            // One cell per standard frequency, in the constant's order. A frequency missing from
            // the spectrum gives an empty cell, which keeps every row aligned with the header.
            foreach (double frequency in AudiologicalConstants.Frequencies)
            {
                recdHierarchicalUiData.Items.Add(
                    new UIDataItem
                    {
                        Label = recdDictionary.ContainsKey((int)frequency) ? recdDictionary[(int)frequency] : string.Empty,
                        Locale = this.locale
                    });
            }

            realEarDataItem.Items.Add(recdHierarchicalUiData);

            var reugHierarchicalUiData = new HierarchicalUIData { LabelKey = "String.ClientReport.RecdReug.Reug.Header", Locale = this.locale };
            var reugDictionary = new Dictionary<int, string>();
            if (showReugTable)
            {
                var reugSpectrum = reugData.SelectedDataOrigin == RealEarDataOrigin.Measured ? reugData.Measured.Data : reugData.Predicted.Data;
                for (var i = 0; i < reugSpectrum.Frequencies.Length; i++)
                {
                    reugDictionary[(int)reugSpectrum.Frequencies[i]] = ((int)reugSpectrum.Values[i]).ToString(this.CurrentCulture);
                }
            }

            foreach (double frequency in AudiologicalConstants.Frequencies)
            {
                reugHierarchicalUiData.Items.Add(
                    new UIDataItem
                    {
                        Label = reugDictionary.ContainsKey((int)frequency) ? reugDictionary[(int)frequency] : string.Empty,
                        Locale = this.locale
                    });
            }

            realEarDataItem.Items.Add(reugHierarchicalUiData);

            this.realEarData.Assign(side, realEarDataItem);
        }

        // Uses the helper's default age when no client summary is loaded. Otherwise it converts
        // the birth date to months.
        private int CalculateAgeInMonths(OfficeClientSummary officeClientSummary)
        {
            if (officeClientSummary is null)
            {
                return this.ageHelper.Value.DefaultAgeInMonths;
            }

            return this.ageHelper.Value.ToAgeInMonths(officeClientSummary.BirthDate);
        }

        // BCX-style instruments with a 675 battery show the 675P battery string. All other
        // instruments ask the name helper for the battery part, or show the not-present text when
        // the configured battery size is empty. The method is virtual so derived reports can
        // change the battery row.
        protected virtual UIDataItem CreateBatteryData(string locale, InstrumentKey instrumentKey, InstrumentNameHelper instrumentNameHelper) =>
            BusinessLogic.HipcConfigurationExtensions.Style(instrumentKey?.InstrumentId) == InstrumentFeatures.BCXStyleName && BusinessLogic.HipcConfigurationExtensions.BatterySize(instrumentKey?.InstrumentId) == InstrumentFeatures.BatterySize675Name
                ? new UIDataItem
                  {
                      LabelKey = "String.UserInstructionReport.BatterySize.Label",
                      Locale = locale,
                      Description = !string.IsNullOrEmpty(BusinessLogic.HipcConfigurationExtensions.BatterySize(instrumentKey.InstrumentId))
                                        ? this.GetLocalizedString("String.HIPC.BatterySize.Size675P", locale)
                                        : this.GetLocalizedString("String.Common.BatterySize.NotPresent", locale)
                  }
                : new UIDataItem
                  {
                      LabelKey = "String.UserInstructionReport.BatterySize.Label",
                      Locale = locale,
                      Description = !string.IsNullOrEmpty(BusinessLogic.HipcConfigurationExtensions.BatterySize(instrumentKey.InstrumentId))
                                        ? instrumentNameHelper.GetNamePartValue(instrumentKey, InstrumentNameHelper.NamePart.Battery, locale)
                                        : this.stringResolver.Value.GetString("String.Common.BatterySize.NotPresent", locale)
                  };

        // Does nothing in a fitting report, where the path set is null, or when no path is given.
        // In a transfer report it emphasizes the item when its path is not among the transferred
        // paths.
        private void ApplyTransferStatusEmphasisIfNeeded(UIDataItem item, string trimmerPath)
        {
            if (this.transferSettingsResultTrimmerPaths == null)
            {
                return;
            }

            if (trimmerPath == null)
            {
                return;
            }

            var trimmerPathWasTransferred = this.transferSettingsResultTrimmerPaths.Contains(trimmerPath);

            if (this.input.IsTransferSettingsReport && !trimmerPathWasTransferred)
            {
                this.EmphasizeItem(item);
            }
        }

        // Wraps both Label and Description in the same localized emphasis format. Calling it twice
        // on one item nests the format, so each item should be emphasized once.
        protected void EmphasizeItem(UIDataItem item)
        {
            item.Label = string.Format(this.stringResolver.Value.GetString("String.ClientReport.TransferSettingsEmphasis.Format(item)", this.locale), item.Label);
            item.Description = string.Format(this.stringResolver.Value.GetString("String.ClientReport.TransferSettingsEmphasis.Format(item)", this.locale), item.Description);
        }

        protected AcousticOption[] GetAcousticOptions(HipcConfiguration instrumentId) => this.acousticsManager.Value.GetSelectedAcoustics(instrumentId);

        // Filters the options to the printable ones for custom or non-custom instruments, and
        // orders them through the sorting service by AcousticType name. For an option of type T,
        // the label key is "String.ClientReport.InstrumentData.T.Label" and the description key is
        // "String." followed by the versioned option key.
        protected HierarchicalUIData GetAcousticsData(AcousticOption[] acousticOptions, InstrumentKey instrumentKey, bool isCustom, string locale)
        {
            var hierarchicalUiData = new HierarchicalUIData { LabelKey = "String.ClientReport.InstrumentData.Acoustics.Header", Locale = locale };
            var printableOptions = PrintableAcousticsProvider.GetPrintableAcousticOptions(acousticOptions, isCustom);
            foreach (var option in this.sortingService.Value.Sort(AcousticsTypeSortingContext, printableOptions, o => o.AcousticType.ToString()))
            {
                var optionKey = AcousticStringProvider.GetVersionedAcousticOptionKey(instrumentKey, option.Value);
                hierarchicalUiData.Items.Add(new UIDataItem { LabelKey = "String.ClientReport.InstrumentData." + option.AcousticType + LabelSuffix, Locale = locale, DescriptionKey = "String." + optionKey });
            }

            return hierarchicalUiData;
        }

        // Tolerates a null key by passing null ids through. When a smart speaker module is
        // present, its wire length row is appended after the sorted options.
        protected HierarchicalUIData CreateAcousticsDataSection(InstrumentKey instrumentKey, string locale)
        {
            var acousticOptions = this.GetAcousticOptions(instrumentKey?.InstrumentId);
            var acousticsData = this.GetAcousticsData(acousticOptions, instrumentKey, InstrumentFeatures.IsCustom(instrumentKey?.InstrumentId), locale);
            if (instrumentKey?.SmartSpeakerModuleData != null)
            {
                acousticsData.Items.Add(new UIDataItem { LabelKey = "String.ClientReport.InstrumentData.SmartSpeakerModule.WireLength.Label", Locale = locale, Description = instrumentKey.SmartSpeakerModuleData.WireLength.ToFriendlyString(this.GetLocalizedString("String.Common.SmartSpeakerModule.WireLength.NotPresent", locale)) });
            }

            return acousticsData;
        }

        protected string GetLocalizedString(string resourceKey, string locale) => this.stringResolver.Value.GetString(resourceKey, locale);

        // Side capabilities come from the local controls support. The instrument key only decides
        // shutdown versus mute. It returns null when the side has neither a push button nor a
        // volume control. The header key is ButtonsAndWheel with wheel and button, Wheel with a
        // wheel only, and Buttons with no wheel.
        protected HierarchicalUIData InitializeButtonSideData(Trimmer[] trimmers, InstrumentKey instrumentKey
                                                              , StrictSide side, string locale, Action<UIDataItem, string> itemPostProcessAction = null)
        {
            HierarchicalUIData buttonsData = null;

            bool hasButton = this.localControlsSupport.Value.HasAnyPushButton(side);
            bool hasVolumeControl = this.localControlsSupport.Value.HasVolumeControl(side);
            if (!hasVolumeControl && !hasButton)
            {
                return null;
            }

            bool hasWheel = this.localControlsSupport.Value.HasControlWheel(side);
            string headerKey = hasWheel ? hasButton ? "ButtonsAndWheel" : "Wheel" : "Buttons";
            buttonsData = new HierarchicalUIData { Locale = locale, LabelKey = $"String.Reports.InstrumentData.{headerKey}.Header" };

            // VC
            if (hasVolumeControl)
            {
                // A missing VolumeControlOnOff trimmer counts as off. The wheel wording is used
                // only when a wheel exists and the control is on. Emphasis is tested against the
                // Technical on/off trimmer's path, which is null when absent and so skips
                // emphasis.
                var isVcEnabledTrimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "VolumeControlOnOff");
                bool isVcEnabled = isVcEnabledTrimmer != null && PushButtonTrimmerHelper.ExtractTrimmerValue(isVcEnabledTrimmer);

                var isVcOnOffTrimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, "VolumeControlOnOffTechnical", "Technical");

                string vcLabelKey = hasWheel && isVcEnabled ? "String.Reports.InstrumentData.VolumeControl.TurnTheWheel.Label" : "String.Reports.InstrumentData.VC.Label";
                this.AddNewLabel(vcLabelKey, () => { return isVcEnabled ? OnLabelKey : OffLabelKey; }, locale, buttonsData, itemPostProcessAction, isVcOnOffTrimmer?.Path);
            }

            // non VC
            if (hasButton)
            {
                // Rows appear in this order: program switch, shutdown or mute, call control,
                // persistent volume control. Each row except shutdown is added only when its
                // trimmer is found, and the persistent one is read from the EndUserSettings unit.
                this.CreateReportItem("String.Reports.InstrumentData.ProgramSwitch.Label", "ProgramChangeOnOff", trimmers, side, locale, buttonsData, itemPostProcessAction);

                if (this.ShouldShowShutdownButton(instrumentKey))
                {
                    // For rechargeable instruments the shutdown row is always shown as on, and the
                    // mute row is omitted.
                    this.AddNewLabel("String.Reports.InstrumentData.Shutdown.Label", () => OnLabelKey, locale, buttonsData, null, "");
                }
                else
                {
                    this.CreateReportItem("String.Reports.InstrumentData.Mute.Label", "MuteOnOff", trimmers, side, locale, buttonsData, itemPostProcessAction);
                }

                this.CreateReportItem("String.Reports.InstrumentData.CallControlSwitch.Label", "CallControlOnOff", trimmers, side, locale, buttonsData, itemPostProcessAction);
                this.CreateReportItem("String.Reports.InstrumentData.PersistentVc.Label", "PersistentVolumeControlOnOff", trimmers, side, locale, buttonsData, itemPostProcessAction, "EndUserSettings");
            }

            return buttonsData;
        }

        // Adds nothing when the side trimmer is not found. Otherwise the boolean from
        // PushButtonTrimmerHelper picks the on or off key, and the trimmer path goes to the
        // post-process action.
        private void CreateReportItem(string labelKey, string trimmerName, Trimmer[] trimmers, StrictSide side, string locale, HierarchicalUIData dataGroup, Action<UIDataItem, string> itemPostProcessAction, string unitName = null)
        {
            Trimmer trimmer = PushButtonTrimmerHelper.TryGetSideTrimmer(trimmers, side, trimmerName, unitName);
            if (trimmer != null)
            {
                bool isEnabled = PushButtonTrimmerHelper.ExtractTrimmerValue(trimmer);
                this.AddNewLabel(labelKey, () => { return isEnabled ? OnLabelKey : OffLabelKey; }, locale, dataGroup, itemPostProcessAction, trimmer.Path);
            }
        }

        // Returns null, so no tap section is assigned, unless the TapCallControlOnOff trimmer
        // exists in the EndUserSettings unit for this side.
        protected HierarchicalUIData InitializeTappingSideData(Trimmer[] trimmers, StrictSide side, string locale, Action<UIDataItem, string> itemPostProcessAction = null)
        {
            var hierarchicalUiData = new HierarchicalUIData { Locale = locale, LabelKey = "String.Reports.InstrumentData.TapControl.Header" };
            this.CreateReportItem("String.Reports.InstrumentData.TapCallControl.Label", "TapCallControlOnOff", trimmers, side, locale, hierarchicalUiData, itemPostProcessAction, "EndUserSettings");

            bool hasAnyPredefinedTapOption = hierarchicalUiData.Items.Any();
            return hasAnyPredefinedTapOption ? hierarchicalUiData : null;
        }

        // The description delegate is invoked at once, so it sees the values captured at this
        // point. The post-process action receives the given path.
        private void AddNewLabel(string labelKey, Func<string> descriptionKey, string locale, HierarchicalUIData dataGroup, Action<UIDataItem, string> postProcess = null, string postProcessTrimmerName = "")
        {
            var uiDataItem = new UIDataItem { LabelKey = labelKey, Locale = locale, DescriptionKey = descriptionKey() };
            postProcess?.Invoke(uiDataItem, postProcessTrimmerName);
            dataGroup.Items.Add(uiDataItem);
        }

        protected bool ShouldShowShutdownButton(InstrumentKey instrumentKey) => InstrumentFeatures.IsRechargeable(instrumentKey);

        // Must run after Initialize, whose session id and transfer details it reads. The
        // transmitter is placed on the side opposite the receiver: a Right receiver puts the
        // transmitter rows on Left, replacing that side's basic data and buttons. The emphasis
        // flag is set before the sections are built because they read it. It is true in a transfer
        // report when the target's receiver side differs from the source's, including when the
        // source has none.
        public void InitializeCros()
        {
            var instrumentKeysSession = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.FittingSessionId);
            var basicPersonalProfile = this.clinicalDataManager.Value.GetBasicPersonalProfile(this.FittingSessionId);
            StrictSide? crosSide = this.crosSupport.Value.GetCrosReceiverSideIfEnabled(this.FittingSessionId, instrumentKeysSession);
            Sideable<InstrumentKey> instrumentSelectionSnapshotSourceSession = this.input.IsTransferSettingsReport ? this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId) : null;
            StrictSide? crosSideSourceSession = this.input.IsTransferSettingsReport ? this.crosSupport.Value.GetCrosReceiverSideIfEnabled(this.MostRecentTransferSettingsOperationDetails.SourceSessionCopyId, instrumentSelectionSnapshotSourceSession) : null;

            this.shouldEmphaseCros = this.input.IsTransferSettingsReport && crosSide != null && crosSide != crosSideSourceSession;

            if (crosSide != null)
            {
                var strictSide = crosSide.Value.Flip();
                this.InitializePersonalizationData(strictSide, basicPersonalProfile.Experience.Value(strictSide));
                this.InitializeCrosInstrumentData(strictSide, this.input.Locale);
            }

            if (crosSideSourceSession != null)
            {
                var strictSide = crosSideSourceSession.Value.Flip();
                this.InitializeCrosSourceInstrumentData(strictSide, this.input.Locale);
            }
        }

        // Set only by InitializeCros and read by InitializeCrosInstrumentData, which it always
        // precedes.
        private bool shouldEmphaseCros;

        // Builds the fixed transmitter rows for the source side. It has no buttons and applies no
        // emphasis.
        private void InitializeCrosSourceInstrumentData(StrictSide strictSide, string locale)
        {
            const string crosTransmitterHeader = "String.ClientReport.InstrumentData.CrosTransmitter";
            var instrumentData = new HierarchicalUIData { LabelKey = crosTransmitterHeader, Locale = locale };
            var miniRite = new UIDataItem { LabelKey = "String.HIPC.Style.MiniRiteT", Locale = locale, DescriptionKey = "String.HIPC.BatterySize.Size312" };
            instrumentData.Items.Add(miniRite);
            var miniRitePlus = new UIDataItem { LabelKey = "String.HIPC.Style.MiniRiteTRc", Locale = locale, DescriptionKey = "String.HIPC.BatterySize.Size312Plus" };
            instrumentData.Items.Add(miniRitePlus);

            this.InstrumentsBasicDataSourceSession.Assign(strictSide, instrumentData);
        }

        // Fixed transmitter rows and a buttons section with volume control and mute-or-shutdown
        // both shown as on. When the receiver side changed during the transfer, both button rows
        // are emphasized together.
        private void InitializeCrosInstrumentData(StrictSide strictSide, string locale)
        {
            const string crosTransmitterHeader = "String.ClientReport.InstrumentData.CrosTransmitter";
            var instrumentData = new HierarchicalUIData { LabelKey = crosTransmitterHeader, Locale = locale };
            var miniRite = new UIDataItem { LabelKey = "String.HIPC.Style.MiniRiteT", Locale = locale, DescriptionKey = "String.HIPC.BatterySize.Size312" };
            instrumentData.Items.Add(miniRite);
            var miniRitePlus = new UIDataItem { LabelKey = "String.HIPC.Style.MiniRiteTRc", Locale = locale, DescriptionKey = "String.HIPC.BatterySize.Size312Plus" };
            instrumentData.Items.Add(miniRitePlus);

            var buttons = new HierarchicalUIData { LabelKey = "String.Reports.InstrumentData.CrosButtons.Header", Locale = locale };
            var volumeControl = new UIDataItem { LabelKey = "String.Reports.InstrumentData.VC.Label", Locale = locale, DescriptionKey = OnLabelKey };
            if (this.shouldEmphaseCros)
            {
                this.EmphasizeItem(volumeControl);
            }

            buttons.Items.Add(volumeControl);
            var muteOrShutdown = new UIDataItem { LabelKey = "String.Reports.InstrumentData.MuteOrShutdown.Label", Locale = locale, DescriptionKey = OnLabelKey };
            if (this.shouldEmphaseCros)
            {
                this.EmphasizeItem(muteOrShutdown);
            }

            buttons.Items.Add(muteOrShutdown);

            this.Buttons.Assign(strictSide, buttons);

            this.InstrumentsBasicData.Assign(strictSide, instrumentData);
        }

        // Must run after Initialize, because the attachment row is appended to the basic data
        // section that Initialize assigned for each side.
        public void InitializeMedical()
        {
            // The medical report does not show acoustics
            this.acoustics = null;

            var instrumentSelectionSnapShot = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.FittingSessionId);
            var ssd = this.clinicalDataManager.Value.GetClientSSD(this.FittingSessionId);

            foreach (StrictSide strictSide in instrumentSelectionSnapShot.StrictSides())
            {
                this.InitializeAudiogramSectionItems(this.input.Locale, strictSide, ssd);
                this.InitializeAttachmentMethodInfo(strictSide, this.input.Locale);
            }
        }

        // One hearing-loss row per side: Ssd when that side's flag is true, Conductive otherwise.
        private void InitializeAudiogramSectionItems(string locale, StrictSide strictSide, Sideable<bool> ssd)
        {
            var audiogramDataHierarchicalUiData = new HierarchicalUIData { Locale = locale };
            var hearingLossItem = new UIDataItem
                                  {
                                      LabelKey = "String.ClientReport.Audiogram.HearingLossType.Label",
                                      Locale = locale,
                                      DescriptionKey = ssd.Value(strictSide) ? "String.ClientReport.Audiogram.HearingLossType.Ssd" : "String.ClientReport.Audiogram.HearingLossType.Conductive"
                                  };

            audiogramDataHierarchicalUiData.Items.Add(hearingLossItem);

            this.audiogramData.Assign(strictSide, audiogramDataHierarchicalUiData);
        }

        // Reads the tagged attachment method option. SingleOrDefault throws if more than one
        // option has the AttachmentMethod type. Only the abutment and softband values map to
        // labels, and any other value or a missing option adds no row.
        private void InitializeAttachmentMethodInfo(StrictSide strictSide, string locale)
        {
            IDictionary<string, string> acousticOptionDisplayNameToLabelMap = new Dictionary<string, string>
                                                                              {
                                                                                  { "HIPC.AttachmentMethod.Abutment", "String.ClientReport.InstrumentData.AttachmentMethod.Abutment" },
                                                                                  { "HIPC.AttachmentMethod.Softband", "String.ClientReport.InstrumentData.AttachmentMethod.Softband" }
                                                                              };

            var attachmentMethodAcousticOption = this.acousticsManager.Value.GetTaggedAcousticOptions(this.FittingSessionId, strictSide, AcousticOptionTag.AttachmentMethod).SingleOrDefault(p => p.AcousticType.Equals(AcousticType.AttachmentMethod));

            if (attachmentMethodAcousticOption == null
                || !acousticOptionDisplayNameToLabelMap.ContainsKey(attachmentMethodAcousticOption.Value))
            {
                return;
            }

            var attachmentMethodInfo = new UIDataItem
                                       {
                                           LabelKey = "String.ClientReport.InstrumentData.AttachmentMethod.Label",
                                           Locale = locale,
                                           DescriptionKey = acousticOptionDisplayNameToLabelMap[attachmentMethodAcousticOption.Value]
                                       };
            (strictSide.Equals(StrictSide.Left) ? this.LeftInstrumentBasicData : this.RightInstrumentBasicData).Items.Add(attachmentMethodInfo);
        }

        // Compares the instrument generation with 7.2 as a Version. 7.1 gives false, while 7.2,
        // 7.2.1 and 8.0 give true.
        private static bool InstrumentSupportsAudibleIndicatorsOnSeus(InstrumentKey instrument) =>
            instrument.GetGeneration() >= new Version(7, 2);

        // The string must be non-empty, because First() is read. A value that already starts with
        // an uppercase letter is returned unchanged. Otherwise only the first character goes
        // through the culture-aware ToUpper, so "medium" gives "Medium" and "2khz" keeps its text.
        internal static string CapitalizeFirstLetter(string value)
        {
            if (char.IsUpper(value.First()))
            {
                return value;
            }

            char[] charArray = value.ToCharArray();
            charArray[0] = char.ToUpper(charArray[0]);

            return new string(charArray);
        }
    }
}
