/*
 * Builds the per-side data behind a user instruction report for one fitting session: client and
 * instrument details, programs, volume control, mute, shutdown, call control, tinnitus, acoustics,
 * buttons, tapping, audible warnings and LED blinking patterns. Initialize is the only entry
 * point. It creates the local-control overviews, takes a snapshot of the selected instruments, and
 * then runs a fixed sequence of Initialize* steps, each of which fills one ObservableSideable,
 * notice or flag. Most steps read one shared, lazily fetched trimmer array through GetTrimmer,
 * which matches on unit, name and side. Later steps read the results of earlier ones: the
 * volume-control headers look at both volume-control sections, and the LED legend and the
 * visibility flags look at all four LED subsections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.DataFormats.Transforms;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;
using Galmeria.Phoenix.GenieViews.Reports;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using static Galmeria.Phoenix.Application.BusinessTierFacade.HipcConfigurationExtensions;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI.Reports;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport
{
    /// <summary>
    /// The class is abstract and its constructor is protected, so only derived view models are
    /// created. They inherit the whole build performed by Initialize and can replace the battery
    /// row by overriding CreateBatteryData.
    /// </summary>
    public abstract class UserInstructionReportViewModel : ReportViewModelBase, IUserInstructionReportViewModel
    {
        /// <summary>
        /// InitializeProgramsDescription always adds exactly this many entries, padding with null.
        /// For example, a configuration with two programs gives [description, description, null,
        /// null].
        /// </summary>
        private const int MaxPrograms = 4;

        /// <summary>
        /// Each Lazy service is resolved on its first .Value read. The constructor only stores
        /// these fields, so all resolution happens during Initialize and the methods it calls.
        /// </summary>
        private readonly System.Lazy<IOfficeClientManager> clientManager;
        private readonly System.Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly System.Lazy<ISelectionSupport> selectionSupport;
        private readonly System.Lazy<IFittingSupport> fittingSupport;
        private readonly System.Lazy<IProgramManager> programManager;
        private readonly System.Lazy<IProgramChangeInfoSupport> programChangeInfoSupport;
        private readonly System.Lazy<ICustomLabels> customLabels;
        private readonly System.Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly System.Lazy<IPhoenixStringResolver> stringResolver;
        private readonly System.Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly System.Lazy<IProgramInfoProvider> programInfoProvider;

        /// <summary>
        /// Each factory delegate is invoked once per Initialize call. The overview it returns is
        /// keyed by its Behavior in the overviews or tinnitusOverviews dictionary.
        /// </summary>
        private readonly VolumeControlReportOverview.Factory volumeControlReportOverviewFactory;
        private readonly ProgramSwitchReportOverview.Factory programSwitchReportOverviewFactory;
        private readonly MuteReportOverview.Factory muteOverviewFactory;
        private readonly ShutdownReportOverview.Factory shutdownOverviewFactory;
        private readonly AnswerCallControlReportOverview.Factory answerCallControlReportOverviewFactory;
        private readonly RejectCallControlReportOverview.Factory rejectOrEndCallControlReportOverviewFactory;
        private readonly TinnitusVolumeControlReportOverview.Factory tinnitusVolumeControlReportOverviewFactory;
        private readonly System.Lazy<ISpokenNotificationManager> spokenNotificationManager;

        /// <summary>
        /// Filled once per selected side in Initialize, before any section is built.
        /// InitializeWarningSideData reads it to decide between the spoken low-battery row and the
        /// tonal one.
        /// </summary>
        private readonly Sideable<bool> isUtlSpokenNotificationAvailable = new Sideable<bool>();

        /// <summary>
        /// A side is assigned only for sides present in the instrument snapshot. Each group holds
        /// the name label, serial number, firmware, optional smart speaker module, battery and
        /// optional wax filter rows.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> Instrument { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> Mute { get; } = new ObservableSideable<HierarchicalUIData>();
        public ObservableSideable<HierarchicalUIData> Shutdown { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> CallControl { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> Acoustics { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> Buttons { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> Tap { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> Programs { get; } = new ObservableSideable<HierarchicalUIData>();
        /// <summary>
        /// Unlike the sideable sections, this is a single list shared by both ears. Its items may
        /// contain null placeholders for program slots that have no program.
        /// </summary>
        public HierarchicalUIData ProgramsDescription { get; } = new HierarchicalUIData();

        public ObservableSideable<HierarchicalUIData> InstrumentImage { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> VolumeControlHeader { get; } = new ObservableSideable<HierarchicalUIData>();
        public ObservableSideable<HierarchicalUIData> VolumeControl { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> TinnitusVolumeControl { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> Warnings { get; } = new ObservableSideable<HierarchicalUIData>();
        public ObservableSideable<HierarchicalUIData> AdditionalIndicators { get; } = new ObservableSideable<HierarchicalUIData>();

        /// <summary>
        /// The client-name item placed here is the same instance that is added to
        /// ClientInformation.Items, so both collections show one object.
        /// </summary>
        public UICollection<UIDataItem> ReportSubHeaderData { get; } = new UICollection<UIDataItem>();

        /// <summary>
        /// Stays null unless binaural coordination is enabled on the mute overview. When it is set,
        /// its label is the mute header and its description is the binaural text.
        /// </summary>
        public UIDataItem MuteBinauralNotice { get; private set; }

        /// <summary>
        /// Set from the trimmer array in InitializeCallControlData. It becomes true when any
        /// LocalControl CallControlOnOff trimmer or EndUserSettings TapCallControlOnOff trimmer
        /// holds exactly "Enable".
        /// </summary>
        public bool IsCallControlOn { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Assigned early in Initialize and read afterwards by the program, volume-control and
        /// tinnitus steps. Because of that, it must be set before those steps run.
        /// </summary>
        public bool IsTinnitusOn { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Only assigned when tinnitus is on, so it stays false otherwise. When true,
        /// InitializeProgramInformation adds the muted-tinnitus wear-time warning.
        /// </summary>
        public bool IsMicrophoneMuted { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }

        public UIDataItem TinnitusProgramsWarning { get => GetBackingValue<UIDataItem>(); private set => SetBackingValue(value); }

        public UIDataItem TinnitusMutedProgramsWarning { get => GetBackingValue<UIDataItem>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Becomes true once any side passes every check in InitializeVolumeControlSideData.
        /// Nothing in this class sets it back to false.
        /// </summary>
        public bool HasVolumeControl { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }

        public UIDataItem VolumeControlBinauralNotice { get => GetBackingValue<UIDataItem>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Set to true either by a side that passes InitializeVolumeControlTinnitusSideData or by
        /// the creation of the tinnitus binaural notice.
        /// </summary>
        public bool HasTinnitusVolumeControl { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }

        public UIDataItem TinnitusVolumeControlBinauralNotice { get => GetBackingValue<UIDataItem>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Null until SetLedLightLegend runs near the end of Initialize. That method replaces the
        /// whole collection rather than adding to it.
        /// </summary>
        public ObservableCollection<UIDataItem> LedLegend { get; private set; }

        public ObservableSideable<HierarchicalUIData> LedListeningState { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> LedVolumeAdjustments { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> LedWarningsContinuouslyRepeated { get; } = new ObservableSideable<HierarchicalUIData>();

        public ObservableSideable<HierarchicalUIData> LedOtherOneSequence { get; } = new ObservableSideable<HierarchicalUIData>();

        /// <summary>
        /// These flags are computed last, by SetLedSectionVisibility. The section flag is true when
        /// any of the four subsection flags is true.
        /// </summary>
        public bool ShowLedSection { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }
        public bool ShowLedListeningStateSubSection { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }
        public bool ShowLedVolumeAdjustmentsSubSection { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }
        public bool ShowLedWarningsSubSection { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }
        public bool ShowLedOtherSubSection { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }

        /// <summary>
        /// Created only when at least one selected instrument is bone conducted. Otherwise it stays
        /// null and InstrumentImage carries the pictures instead.
        /// </summary>
        public ObservableSideable<HierarchicalUIData> BoneConductedInstrumentImage { get; private set; }

        /// <summary>
        /// Set only when the program-switch overview reports binaural-compatible instruments and
        /// enabled binaural coordination. Otherwise it stays null.
        /// </summary>
        public UIDataItem ProgramsBinauralNotice { get => GetBackingValue<UIDataItem>(); private set => SetBackingValue(value); }


        /// <summary>
        /// Both flags are read during InitializeInstrumentSideData. They must therefore be set
        /// before Initialize is called to affect the report.
        /// </summary>
        public bool ShowWaxFilter { get; set; }
        public bool ShowFittingLevel { get; set; }


        /// <summary>
        /// Initializes a new instance of the UserInstructionReportViewModel class.
        /// </summary>
        protected UserInstructionReportViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IOfficeClientManager> clientManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IProgramManager> programManager,
            Lazy<IProgramChangeInfoSupport> programChangeInfoSupport,
            Lazy<ICustomLabels> customLabels,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IFrequencyLoweringTrimmerHelper> frequencyLoweringTrimmerHelper,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<ILocalControlsSupport> localControlsSupport,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            VolumeControlReportOverview.Factory volumeControlReportOverviewFactory,
            ProgramSwitchReportOverview.Factory programSwitchReportOverviewFactory,
            MuteReportOverview.Factory muteOverviewFactory,
            ShutdownReportOverview.Factory shutdownOverviewFactory,
            AnswerCallControlReportOverview.Factory answerCallControlReportOverviewFactory,
            RejectCallControlReportOverview.Factory rejectOrEndCallControlReportOverviewFactory,
            TinnitusVolumeControlReportOverview.Factory tinnitusVolumeControlReportOverviewFactory
        )
            : base(viewModelSupport, trimmerManager, frequencyLoweringTrimmerHelper, temporarySessionManager, acousticsManager, sortingService, localControlsSupport)
        {
            // The constructor only stores dependencies. No service is resolved and no data is
            // built until Initialize runs.
            this.clientManager = clientManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.programManager = programManager;
            this.programChangeInfoSupport = programChangeInfoSupport;
            this.customLabels = customLabels;
            this.tinnitusSupport = tinnitusSupport;
            this.stringResolver = stringResolver;
            this.configurationManagerSupport = configurationManagerSupport;
            this.programInfoProvider = programInfoProvider;
            this.volumeControlReportOverviewFactory = volumeControlReportOverviewFactory;
            this.programSwitchReportOverviewFactory = programSwitchReportOverviewFactory;
            this.muteOverviewFactory = muteOverviewFactory;
            this.shutdownOverviewFactory = shutdownOverviewFactory;
            this.answerCallControlReportOverviewFactory = answerCallControlReportOverviewFactory;
            this.rejectOrEndCallControlReportOverviewFactory = rejectOrEndCallControlReportOverviewFactory;
            this.tinnitusVolumeControlReportOverviewFactory = tinnitusVolumeControlReportOverviewFactory;
            this.spokenNotificationManager = spokenNotificationManager;
        }

        /// <summary>
        /// Created in Initialize before any program-related step. The program list, the program
        /// descriptions and the LED program rows all take their labels from it.
        /// </summary>
        private ProgramLabelsCreator programLabelsCreator;

        /// <summary>
        /// Snapshot of the selected instruments, taken once per Initialize. Every per-side loop
        /// uses its StrictSides or HasSide to decide which ears get data.
        /// </summary>
        private Sideable<InstrumentKey> instrumentKeys;

        /// <summary>
        /// Keyed by each overview's Behavior. Reading a Behavior that no factory produced throws
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private IDictionary<LocalControlBehavior, LocalControlsOverview> overviews;
        private IDictionary<LocalControlBehavior, LocalControlsOverview> tinnitusOverviews;

        /// <summary>
        /// The order of the calls below matters. Tinnitus state, the overviews and the snapshot
        /// feed the sections, the sections feed the headers, and the LED subsections feed the
        /// legend and the visibility flags.
        /// </summary>
        public override void Initialize(object state, string locale)
        {
            // Runs first. Every later step reads FittingSessionId and the managers held by the
            // base class.
            base.Initialize(state, locale);

            // ToDictionary throws ArgumentException if two factories return overviews with the
            // same Behavior, so each overview type needs its own behavior.
            overviews = new LocalControlsOverview[] // the overviews' common base (no element type is the best type)
            {
                volumeControlReportOverviewFactory(),
                programSwitchReportOverviewFactory(),
                muteOverviewFactory(),
                shutdownOverviewFactory(),
                answerCallControlReportOverviewFactory(),
                rejectOrEndCallControlReportOverviewFactory(),
            }.ToDictionary(o => o.Behavior);

            // Kept in a separate dictionary because the tinnitus overview can share the
            // VolumeControl behavior key with the standard volume-control overview.
            tinnitusOverviews = new LocalControlsOverview[] // the overviews' common base (no element type is the best type)
            {
                tinnitusVolumeControlReportOverviewFactory(),
            }.ToDictionary(o => o.Behavior);

            // The snapshot is taken before the overviews are initialized. The first read of
            // Trimmers evaluates Queries, and Queries reads these keys through
            // AudibleIndicatorsUnitName.
            instrumentKeys = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(FittingSessionId);

            // This is normally the first access to Trimmers, so it triggers the single query and
            // fetch. Every overview and every later section then share that same cached array.
            overviews.ForEach(c => c.Value.Initialize(Trimmers, locale));

            // Must exist before InitializeProgramInformation, InitializeProgramsDescription and
            // the LED steps, which all call GetProgramLabel on it.
            programLabelsCreator = new ProgramLabelsCreator(FittingSessionId, locale, tinnitusSupport, programInfoProvider);

            // When tinnitus is off, the tinnitus overviews are never initialized,
            // IsMicrophoneMuted keeps its default, and the tinnitus volume-control step further
            // down is skipped.
            IsTinnitusOn = tinnitusSupport.Value.IsTinnitusOn(FittingSessionId);
            if (IsTinnitusOn)
            {
                tinnitusOverviews.ForEach(c => c.Value.Initialize(Trimmers, locale));

                IsMicrophoneMuted = tinnitusSupport.Value.IsMicrophoneMutedInAnyProgram(FittingSessionId);
            }

            // Only the sides present in the snapshot are assigned. The query uses fittingSupport's
            // SessionId rather than FittingSessionId.
            foreach (var side in instrumentKeys.StrictSides())
            {
                var isUtlSpokenNotificationAvailableValue = spokenNotificationManager.Value.IsSpokenNotificationUtlAvailable(fittingSupport.Value.SessionId, side);
                isUtlSpokenNotificationAvailable.Assign(side, isUtlSpokenNotificationAvailableValue);
            }

            // Adds the client-name row to both ClientInformation and ReportSubHeaderData.
            InitializeClientInformation(locale);

            InitializeInstrumentInformation(locale);

            InitializeProgramInformation(locale);

            InitializeProgramsDescription(locale);

            // The standard volume-control sections are built first, because
            // InitializeVolumeControlHeaders reads VolumeControl and its binaural notice.
            InitializeVolumeControlInformation(locale);

            InitializeMuteData(locale);

            InitializeShutdownData(locale);

            InitializeCallControlData(locale);

            // Must run before InitializeVolumeControlHeaders, which also checks
            // TinnitusVolumeControl and its binaural notice.
            if (IsTinnitusOn)
            {
                InitializeVolumeControlTinnitusInformation(locale);
            }

            // Placed after both volume-control steps, because a header is added per side only when
            // either of them produced items or a notice.
            InitializeVolumeControlHeaders(locale);

            InitializeAcousticsInformation(locale);

            InitializeButtonsInformation(locale);

            InitializeTappingInformation(locale);

            InitializeWarningInformation(locale);

            InitializeAdditionalIndicators(locale);

            InitializeLedListeningState(locale);

            InitializeLedVolumeAdjustments(locale);

            InitializeLedWarnings(locale);

            InitializeLedOther(locale);

            // Runs after all four LED subsections are filled, because the legend is collected from
            // their items.
            SetLedLightLegend(locale);

            // Runs last, so that the flags reflect the final content of the LED subsections.
            SetLedSectionVisibility();
        }

        /// <summary>
        /// Enabled means exactly one of three values, compared with case sensitivity. For example,
        /// "Enable" and "enable_tonal" count as enabled, while "enable", null and the empty string
        /// do not. CheckVisualIndicatorTrimmer and AddLocalControlItem accept "Enable" only.
        /// </summary>
        private static bool IsTrimmerEnabled(string trimmerValue)
        {
            return !string.IsNullOrEmpty(trimmerValue) &&
                (trimmerValue.Equals("Enable", StringComparison.InvariantCulture) ||
                 trimmerValue.Equals("enable_spoken", StringComparison.InvariantCulture) ||
                 trimmerValue.Equals("enable_tonal", StringComparison.InvariantCulture));
        }

        /// <summary>
        /// Selects the unit under which the audible-indicator trimmers are queried and looked up.
        /// It is EndUserSettings only when every selected key is generation 7.2 or later and the
        /// feature toggle is on. For example, with left at 7.2 and right at 7.1 the result is
        /// IndicatorGeneral. With no keys at all, All is vacuously true and only the toggle
        /// decides.
        /// </summary>
        private string AudibleIndicatorsUnitName
        {
            get
            {
                return instrumentKeys.All(k => k.IsGenerationOrLater(7, 2)) && IsFeatureEnabled(FeatureName.SeusDisplayForNoGraphics) ? "EndUserSettings" : "IndicatorGeneral";
            }
        }

        /// <summary>
        /// A lazy iterator that yields the trimmer paths the report needs. It is evaluated only
        /// when Trimmers fills its cache, and callers of GetTrimmer must ask for the same unit and
        /// name that were queried here, or they get null.
        /// </summary>
        private IEnumerable<string> Queries
        {
            get
            {
                // The unit is read once per enumeration, so every audible-indicator path below
                // uses the same unit.
                var gen72TrimmersUnit = AudibleIndicatorsUnitName;

                // Binaural trimmers are built with CreateBinaural, while every other path here is
                // an instrument trimmer.
                yield return TrimmerPath.CreateBinaural(SystemPart.Binaural, "Binaural", "BinauralProgramChangeOnOff");
                yield return TrimmerPath.CreateBinaural(SystemPart.Binaural, "Binaural", "BinauralVolumeControlOnOff");
                yield return TrimmerPath.CreateBinaural(SystemPart.Binaural, "Binaural", "BinauralMuteOnOff");

                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "ControlDirectionOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "TinnitusControlDirectionOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "ProgramChangeOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "VolumeControlOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "MuteOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "CallControlOnOff");
                // The tap call-control trimmer always lives under EndUserSettings, whatever the
                // audible unit is. InitializeCallControlData and the tap call-control rows rely on
                // this.
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "EndUserSettings", "TapCallControlOnOff");

                // These paths follow the computed unit. AddAudibleIndicatorItem and AddJingleItem
                // look them up through AudibleIndicatorsUnitName, while
                // AddSeusAudibleIndicatorItem and AddBatteryLowGen61AudibleIndicatorItem name
                // EndUserSettings and IndicatorGeneral explicitly.
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "AnswerCallBeepOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "DeclineEndCallBeepOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "ProgramChangeBeepOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "BatteryPreWarningBeepOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "ShutdownBeepOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "BatteryFinalWarningBeepOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "ErrorModeBeepAvailable");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "FlightModeBeepAvailable");

                // Queried only when the toggle is on. When it is off, GetTrimmer finds no
                // BatteryStartupPackageOnOff trimmer and the startup-battery row is never added.
                if (IsFeatureEnabled(FeatureName.SeusDisplayForNoGraphics))
                    yield return TrimmerPath.Create(SystemPart.Instrument, null, "EndUserSettings", "BatteryStartupPackageOnOff");

                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "PreferredVolumeControlOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "VolumeControlLimitOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "TinnitusPreferredVolumeControlOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "TinnitusVolumeControlLimitOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, gen72TrimmersUnit, "MuteToneOnOff");

                yield return TrimmerPath.CreateBinaural(SystemPart.Binaural, "Binaural", "BinauralTinnitusVolumeControlOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "LocalControl", "TinnitusVolumeControlOnOff");

                // These visual-indicator paths are read by CheckVisualIndicatorTrimmer, which
                // always uses the IndicatorVisual unit.
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "ProgramBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "StartupBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "PreferredVolumeControlBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "VolumeControlLimitBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "VolumeControlStepBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "MuteBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "BatteryPreWarningBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "FlightModeBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "ErrorModeBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "ContinuousBlinkingOnOff");
                yield return TrimmerPath.Create(SystemPart.Instrument, null, "IndicatorVisual", "ShutdownBlinkingOnOff");
            }
        }

        /// <summary>
        /// Null until Trimmers is first read. This class never resets it afterwards.
        /// </summary>
        private Trimmer[] trimmers;

        /// <summary>
        /// Each query is expanded by QueryTrimmerPaths into zero or more concrete paths. The
        /// results are flattened into one array and fetched in a single GetTrimmers call. The
        /// result is cached, so a second Initialize on the same instance reuses the first array.
        /// </summary>
        private Trimmer[] Trimmers
        {
            get
            {
                if (trimmers == null)
                {
                    var paths = Queries.Select(query => TrimmerManager.Value.QueryTrimmerPaths(FittingSessionId, query)).SelectMany(paths => paths).ToArray();
                    trimmers = TrimmerManager.Value.GetTrimmers(FittingSessionId, paths);
                }

                return trimmers;
            }
        }

        /// <summary>
        /// When there is no ClientId, no summary is loaded and the name stays empty. The item is
        /// still added, so the report always has a client-name row.
        /// </summary>
        private void InitializeClientInformation(string locale)
        {
            var clientSummary = this.fittingSupport.Value.ClientId == null ? null : this.clientManager.Value.LoadClientSummary(this.fittingSupport.Value.ClientId);

            ClientInformation = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.ClientInformation.Header",
                Locale = locale
            };

            string clientName = string.Empty;

            if (clientSummary != null)
            {
                var format = stringResolver.Value.GetString(
                    "String.UserInstructionReport.ClientInformation.ClientName.Format(FirstName.LastName)",
                    locale);

                // The resolved format is filled with first name then last name, using the current
                // culture.
                clientName = string.Format(CultureInfo.CurrentCulture, format, clientSummary.FirstName, clientSummary.LastName);
            }

            var dataItem = new UIDataItem
            {
                LabelKey = "String.ClientReport.ClientInformation.ClientName.Label",
                Locale = locale,
                Description = clientName,
            };

            // The same item goes into the sub-header and the client section.
            ReportSubHeaderData.Add(dataItem);
            ClientInformation.Items.Add(dataItem);
        }

        private void InitializeInstrumentInformation(string locale)
        {
            // If any selected key is bone conducted, the pictures go into
            // BoneConductedInstrumentImage with a view orientation. Otherwise each side gets a
            // plain picture in InstrumentImage.
            if (instrumentKeys.AsEnumerable().Any(instrumentKey => instrumentKey.IsBoneConducted()))
            {
                BoneConductedInstrumentImage = new ObservableSideable<HierarchicalUIData>();

                // Taken when HasOne holds, or when both sides are present and share the same
                // Style. Then both Left and Right images are filled: Left uses orientation Top and
                // Right uses Bottom, and a side with no key falls back to the opposite side's key.
                // For example, with only a right instrument, both pictures show that right device
                // from two views.
                if((instrumentKeys.HasOne() ||
                    (instrumentKeys.HasBoth() && BusinessLogic.HipcConfigurationExtensions.Style(instrumentKeys.Left.InstrumentId) == BusinessLogic.HipcConfigurationExtensions.Style(instrumentKeys.Right.InstrumentId))))
                { 
                    foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                    {
                        this.BoneConductedInstrumentImage[side] = GetSideImageData(
                            instrumentKeys.Value(side) ?? instrumentKeys.Value(side.Flip()), locale,
                            new[] { new KeyValuePair<string, string>("ViewOrientation", side == StrictSide.Left ? "Top" : "Bottom") });
                    }
                }
                else
                {
                    // Both sides are present but their styles differ, so each side shows its own
                    // device with the Top orientation.
                    foreach (var side in instrumentKeys.StrictSides())
                    {
                        this.BoneConductedInstrumentImage[side] = GetSideImageData(
                    instrumentKeys.Value(side), locale,
                            new[] { new KeyValuePair<string, string>("ViewOrientation", "Top") });
                    }
                }
            }
            else
            {
                // Without a custom filter condition, FindMapping decides the picture from the
                // instrument id alone. A side with no mapping is set to null.
                foreach (var side in instrumentKeys.StrictSides())
                {
                    this.InstrumentImage[side] = GetSideImageData(instrumentKeys.Value(side), locale);
                }
            }

            // Every present side gets a group, even when InitializeInstrumentSideData leaves it
            // empty for a null key.
            foreach (var side in instrumentKeys.StrictSides())
            {
                var dataGroup = new HierarchicalUIData();
                var instrumentKey = instrumentKeys.Value(side);
                InitializeInstrumentSideData(dataGroup, instrumentKey, locale);
                this.Instrument[side] = dataGroup;
            }
        }

        /// <summary>
        /// A null key leaves the group empty. Otherwise rows are added in a fixed order: serial,
        /// firmware, optional smart speaker module, battery, then optional wax filter.
        /// </summary>
        private void InitializeInstrumentSideData(HierarchicalUIData dataGroup, InstrumentKey instrumentKey, string locale)
        {
            if (instrumentKey == null)
            {
                return;
            }

            var helper = new InstrumentNameHelper(stringResolver);
            
            // Demo instruments get a badge graphic on the group as well as the name label.
            if (instrumentKey.IsDemoFlexInstrument)
                dataGroup.GraphicKey = "Style.Control.DemoManager.Badge.Label";

            // ShowFittingLevel is passed straight through, so the name shows the fitting level
            // only when that property is set.
            dataGroup.Label = helper.GetLocalizedInstrumentName(instrumentKey, locale, false, ShowFittingLevel, true, InstrumentFeatures.ShowFamilyName(instrumentKey.Family?.Name), true, false);

            dataGroup.Locale = locale;

            // An empty or null serial number shows the NotPresent text. Any other value is passed
            // through SerialNumberForDisplay.
            var serialNoItem = new UIDataItem
            {
                LabelKey = "String.UserInstructionReport.SerialNumber.Label",
                Locale = locale,
                Description = string.IsNullOrEmpty(instrumentKey.SerialNumber) ? stringResolver.Value.GetString("String.Common.SerialNumber.NotPresent", locale) : selectionSupport.Value.SerialNumberForDisplay(instrumentKey.SerialNumber),
            };

            dataGroup.Items.Add(serialNoItem);

            // Only a null revision falls back to the NotPresent text; any other value is shown as
            // it is.
            dataGroup.Items.Add(new UIDataItem
            {
                LabelKey = "String.UserInstructionReport.FirmwareVersion.Label",
                Locale = locale,
                Description = instrumentKey.SoftwareRevision ?? stringResolver.Value.GetString("String.Common.FirmwareVersion.NotPresent", locale)
            });

            // The module row appears only when module data exists. Its serial number falls back to
            // the NotPresent text when empty.
            if (instrumentKey.SmartSpeakerModuleData != null)
            {
                string ssData = instrumentKey.SmartSpeakerModuleData.SerialNumber;

                string smartSpeakerSerialNumber = string.IsNullOrEmpty(ssData) ? stringResolver.Value.GetString("String.Common.SmartSpeakerModule.SerialNumber.NotPresent", locale) : ssData;

                dataGroup.Items.Add(new UIDataItem
                {
                    LabelKey = "String.UserInstructionReport.SmartSpeakerModule.SerialNumber.Label",
                    Locale = locale,
                    Description = smartSpeakerSerialNumber,
                });
            }

            // Virtual, so derived report view models decide how the battery row is built.
            dataGroup.Items.Add(CreateBatteryData(locale, instrumentKey, helper));

            if (ShowWaxFilter)
            {
                // Only the filter types whose KitKey is "Style" are searched, because the match
                // below is made against the instrument's style.
                var wfs = configurationManagerSupport.Value.LoadConfigurationDocument<WaxProtectionMapping>("WaxProtectionMapping", "CommonUI").FilterTypes.Where(ft => ft.KitKey == "Style");

                var waxProtectionDescription = "String.UserInstructionReport.WaxFilter.Value.None";
                var style = BusinessLogic.HipcConfigurationExtensions.Style(instrumentKey.InstrumentId);

                // Takes the first filter type whose KitValues contain the style, ignoring case. If
                // none matches, the description key stays the ".None" variant.
                var foundFilterType = wfs.FirstOrDefault(wf => wf.KitValues.Any(av => string.Compare(av, style, StringComparison.OrdinalIgnoreCase) == 0));

                if (foundFilterType != null)
                {
                    // For example, a matched FilterType of T gives the key
                    // "String.UserInstructionReport.WaxFilter.Value.T". The text is resolved later
                    // from the DescriptionKey.
                    waxProtectionDescription = "String.UserInstructionReport.WaxFilter.Value." + foundFilterType.FilterType;
                }

                var label = stringResolver.Value.GetString("String.UserInstructionReport.WaxFilter.Label", locale);
                // The label text is inserted into a localized format, so the displayed label
                // depends on both strings.
                var format = stringResolver.Value.GetString("String.UserInstructionReport.WaxFilter.Label.Format(Label)", locale);

                var dataItem = new UIDataItem
                {
                    Label = string.Format(CultureInfo.CurrentCulture, format, label),
                    Locale = locale,
                    DescriptionKey = waxProtectionDescription,
                };

                dataGroup.Items.Add(dataItem);
            }
        }

        /// <summary>
        /// Protected so derived classes can reuse it. It returns null when the graphics mapping has
        /// no entry for the instrument and the optional filter conditions, and callers store that
        /// null as the side's picture.
        /// </summary>
        protected HierarchicalUIData GetSideImageData(InstrumentKey instrumentKey, string locale, KeyValuePair<string, string>[] customFilterConditions = null)
        {
            var graphicsMapping = configurationManagerSupport
                .Value
                .LoadConfigurationDocument<InstrumentGraphicsMapping>("InstrumentGraphicsMapping", "CommonUI");

            var mapping = graphicsMapping.FindMapping(instrumentKey.InstrumentId, customFilterConditions);

            if (mapping == null)
            {
                return null;
            }

            var dataGroup = new HierarchicalUIData { GraphicKey = mapping.GraphicsKeyPrefix };

            // The feature numbering starts at the mapping's CountFrom. The post-increment below
            // gives the first feature that value. For example, CountFrom 1 with three features
            // numbers them 1, 2 and 3.
            var countFrom = mapping.Features.CountFrom;

            foreach (var feature in mapping.Features.Features)
            {
                var stringKey = string.Format(CultureInfo.InvariantCulture, "String.UserInstructionReport.GraphDescription.{0}", feature);

                // When the mapping has a FeatureKeySuffix, the suffixed key is preferred but only
                // used if the resolver knows it. For example, feature F with suffix S tries
                // "...GraphDescription.F.S" first and falls back to "...GraphDescription.F".
                if (mapping.Features.FeatureKeySuffix != null)
                {
                    var featureKey = string.Format(CultureInfo.InvariantCulture, "String.UserInstructionReport.GraphDescription.{0}.{1}", feature, mapping.Features.FeatureKeySuffix);

                    if (stringResolver.Value.TryGetString(featureKey, locale, out _))
                    {
                        stringKey = featureKey;
                    }
                }

                var dataItem = new UIDataItem
                {
                    LabelKey = stringKey,
                    Description = countFrom++,
                    Locale = locale
                };

                dataGroup.Items.Add(dataItem);
            }

            return dataGroup;
        }

        /// <summary>
        /// Each present side gets the section built by the base class's CreateAcousticsDataSection.
        /// </summary>
        private void InitializeAcousticsInformation(string locale)
        {
            foreach (var side in this.instrumentKeys.StrictSides())
            {
                this.Acoustics[side] = CreateAcousticsDataSection(this.instrumentKeys.Value(side), locale);
            }
        }

        /// <summary>
        /// A side whose builder returns null is not assigned, so Buttons keeps whatever value it
        /// had for that side.
        /// </summary>
        private void InitializeButtonsInformation(string locale)
        {
            foreach (var side in this.instrumentKeys.StrictSides())
            {
                var dataGroup = InitializeButtonSideData(Trimmers, this.instrumentKeys.Value(side), side, locale);
                if (dataGroup != null)
                {
                    this.Buttons[side] = dataGroup;
                }
            }
        }

        /// <summary>
        /// As with buttons, a null result from InitializeTappingSideData leaves the side
        /// unassigned.
        /// </summary>
        private void InitializeTappingInformation(string locale)
        {
            foreach (var side in this.instrumentKeys.StrictSides())
            {
                var dataGroup = InitializeTappingSideData(Trimmers, side, locale);
                if (dataGroup != null)
                {
                    this.Tap[side] = dataGroup;
                }
            }
        }

        /// <summary>
        /// Sides come from the program configuration but are kept only if the snapshot also has
        /// them. A side that qualifies always gets a group, even if InitializeProgramSideData
        /// returns early and leaves it empty.
        /// </summary>
        private void InitializeProgramInformation(string locale)
        {
            var programsConfiguration = this.programManager.Value.GetCurrentConfiguration(FittingSessionId);

            var slotDescriptions = customLabels.Value.GetCustomLabelsForLocale(locale);

            var programChange = overviews[LocalControlBehavior.ProgramSwitch]; // the program-switch overview's Behavior

            if (programChange == null)
            {
                return;
            }

            // Per side, this decides whether programs after the first are listed.
            // InitializeProgramSideData passes it on as showProgram.
            var programChangeEnabledBinaurally = programChangeInfoSupport.Value.ProgramChangeEnabledBinaurally();

            foreach (var side in programsConfiguration.StrictSides())
            {
                if (instrumentKeys.HasSide(side))
                {
                    var dataGroup = new HierarchicalUIData();
                    this.InitializeProgramSideData(
                        dataGroup,
                        programChange,
                        programsConfiguration.Value(side),
                        side,
                        slotDescriptions,
                        programChangeEnabledBinaurally,
                        locale);

                    this.Programs[side] = dataGroup;
                }
            }

            if ((programChange.BinauralCompatibleInstruments && programChange.IsBinauralCoordinationEnabled))
            {
                this.ProgramsBinauralNotice = new UIDataItem
                {
                    LabelKey = "String.UserInstructionReport.ProgramChange.Binaural.Label",
                    Locale = locale,
                };
            }

            // The wear-time warning is set whenever tinnitus is on. The muted variant is only
            // added when a microphone is muted in some program, and its resolved label is wrapped
            // in a localized format.
            if (IsTinnitusOn)
            {
                this.TinnitusProgramsWarning = new UIDataItem
                {
                    LabelKey = "String.UserInstructionReport.ProgramChange.Tinnitus.WearTimeWarning.Label",
                    Locale = locale,
                };

                if (IsMicrophoneMuted)
                {
                    var mutedDetailLabel = stringResolver.Value.GetString(
                        "String.UserInstructionReport.ProgramChange.MutedTinnitus.WearTimeWarning.Label",
                        locale);

                    var format = stringResolver.Value.GetString(
                        "String.UserInstructionReport.ProgramChange.MutedTinnitus.WearTimeWarning.Format(Label)",
                        locale);

                    this.TinnitusMutedProgramsWarning = new UIDataItem
                    {
                        Label = string.Format(CultureInfo.CurrentCulture, format, mutedDetailLabel),
                        Locale = locale,
                    };
                }
            }
        }

        /// <summary>
        /// Leaves the group empty when the overview has no instrument on this side or the side has
        /// no programs. Otherwise it adds one row per program that is allowed to be shown, each
        /// with an optional beep graphic.
        /// </summary>
        private void InitializeProgramSideData(
            HierarchicalUIData dataGroup,
            LocalControlsOverview overview,
            InstrumentPrograms instrumentPrograms,
            StrictSide side,
            SlotDescription[] slotDescriptions,
            Sideable<bool> programChangeEnabledBinaurally,
            string locale)
        {
            if (!overview.HasInstrument[side] || (instrumentPrograms?.Programs == null || instrumentPrograms.Programs.Length == 0))
            {
                return;
            }

            dataGroup.LabelKey = "String.UserInstructionReport.ProgramInformation.Header";

            dataGroup.Locale = locale;

            // The description comes from the overview's single item for this side when either side
            // is enabled. SingleOrDefault throws if that side has more than one item.
            if (overview.IsEnabled.Left || overview.IsEnabled.Right)
            {
                dataGroup.Description = overview[side].Items.SingleOrDefault()?.Description;
            }

            // The program-change beep trimmer is read under the same computed unit that Queries
            // used, so the lookup matches the queried path.
            var programChangeBeepTrimmer = GetTrimmer(AudibleIndicatorsUnitName, "ProgramChangeBeepOnOff", side);

            var trimmerValue = programChangeBeepTrimmer?.Value;

            bool isProgramChangeBeepTrimmerEnabled = IsTrimmerEnabled(trimmerValue);

            for (var i = 0; i < instrumentPrograms.Programs.Length; i++)
            {
                var instrumentProgram = instrumentPrograms.Programs[i];

                // Array index i is mapped to a program slot. That slot selects the custom label,
                // and SingleOrDefault throws if two labels share a slot.
                var slotId = ProgramManagerHelper.ToProgramSlot(i);

                var slotDescription = slotDescriptions != null ? slotDescriptions.SingleOrDefault(c => c.SlotId == slotId) : null;

                // The first program is always listed. Later programs need program change enabled
                // on this side. For example, with three programs and program change disabled, only
                // P1 gets a row.
                var showProgram = i == 0 || programChangeEnabledBinaurally.Value(side);
                var programChangeGraphicsKey = string.Empty;

                if (isProgramChangeBeepTrimmerEnabled)
                {
                    // A spoken beep shows the voice icon. Any other enabled value shows a notes
                    // graphic numbered from the program index, so the third program (i = 2) gets
                    // UserInstruction.Notes3. A disabled beep leaves the key empty.
                    programChangeGraphicsKey = trimmerValue == "enable_spoken" ? "AudibleIndicators.Voice" : NotesGraphicKey(i);
                }

                InitializeProgram(dataGroup, instrumentProgram, slotDescription, showProgram, programChangeGraphicsKey, locale);
            }
        }

        /// <summary>
        /// A hidden program adds nothing, so the group can hold fewer rows than the side has
        /// programs.
        /// </summary>
        private void InitializeProgram(
            HierarchicalUIData dataGroup, 
            SlotConfiguration instrumentProgram, 
            SlotDescription slotDescription, 
            bool showProgram, 
            string programChangeGraphicsKey, 
            string locale)
        {
            if (!showProgram)
                return;

            var programLabel = programLabelsCreator.GetProgramLabel(instrumentProgram, slotDescription, true, out _);

            var programDataItem = new UIDataItem { Label = programLabel, GraphicKey = programChangeGraphicsKey, Locale = locale };

            dataGroup.Items.Add(programDataItem);
        }

        /// <summary>
        /// Builds the shared, side-independent program descriptions. The program count is taken
        /// from the first non-empty side configuration, and exactly MaxPrograms entries are
        /// emitted.
        /// </summary>
        private void InitializeProgramsDescription(string locale)
        {
            var programsConfiguration = this.programManager.Value.GetCurrentConfiguration(FittingSessionId);

            var slotDescriptions = customLabels.Value.GetCustomLabelsForLocale(locale);

            var nonEmptyProgramConfigurations = programsConfiguration.StrictSides().Select(side => programsConfiguration.Value(side)).Where(sideConfiguration => sideConfiguration.Programs.Length != 0).ToList();

            // If neither side has programs, the description keeps no header and no items.
            if (nonEmptyProgramConfigurations.Count < 1)
                return;

            ProgramsDescription.LabelKey = "String.UserInstructionReport.ProgramsDescription.Header";

            ProgramsDescription.Locale = locale;

            // This holds the last valid index, not the count. For example, three programs give 2,
            // so indexes 0 to 2 are described and index 3 becomes a null placeholder.
            var originalNoOfPrograms = nonEmptyProgramConfigurations[0].Programs.Length - 1;

            // Always show 4 different programs.
            for (int i = 0; i < MaxPrograms; i++)
            {
                //if no program at index, add null to skip description based on style
                if (i > originalNoOfPrograms)
                {
                    ProgramsDescription.Items.Add(null);
                    continue;
                }

                // For each index, the program is taken from the first configuration whose program
                // there is not a shadow. For example, if the left P2 is a shadow and the right P2
                // is not, the right side's P2 is described. A null ProgramValue never matches,
                // because IsShadow == false needs a real false.
                var instrumentProgram = nonEmptyProgramConfigurations.First(c => c.Programs[i]?.ProgramValue?.IsShadow == false).Programs[i];
                
                var currentProgramSlot = ProgramManagerHelper.ToProgramSlot(i);

                var key = GetProgramDescriptionKey(currentProgramSlot, instrumentProgram.ProgramValue);

                var slotDescription = slotDescriptions?.SingleOrDefault(c => c.SlotId == currentProgramSlot);
                // A slot where tinnitus is on shows the tinnitus text instead of the key computed
                // from the template.
                var description = GetProgramDescription(currentProgramSlot, locale, key);

                // No program is passed, so the label depends only on the custom slot description
                // and the flag passed here.
                var label = programLabelsCreator.GetProgramLabel(null, slotDescription, false, out _);

                var format = "String.UserInstructionReport.CompositeProgramsDescription.Format(Description.AdditionalExplanation)";
                var compositeFormat = stringResolver.Value.GetString(format, locale);
                // The client's additional explanation, when present, is merged with the
                // description through a localized two-argument format. Otherwise the plain
                // description is used.
                var compositeDescription = string.IsNullOrEmpty(slotDescription?.AdditionalExplanationForClient) ? description : string.Format(CultureInfo.CurrentCulture, compositeFormat, description, slotDescription.AdditionalExplanationForClient);

                format = stringResolver.Value.GetString("String.UserInstructionReport.ProgramsDescription.Description.Format(ProgramNameOrLabel.ProgramDescription)", locale);
                // The final text puts the program label and the composite description into one
                // localized format.
                var description1 = string.Format(CultureInfo.CurrentCulture, format, label, compositeDescription);

                ProgramsDescription.Items.Add(new UIDataItem { Description = description1 });
            }
        }

        /// <summary>
        /// General programs get a slot suffix and all others get none. For example, a general
        /// template named N in P1 gives "...ProgramsDescription.N.P1", in P3 it gives
        /// "...ProgramsDescription.N.P2P3P4", and a non-general N gives "...ProgramsDescription.N".
        /// </summary>
        private string GetProgramDescriptionKey(ProgramSlot programSlot, ProgramTemplate programTemplate)
        {
            var slotKey = string.Empty;

            if (programInfoProvider.Value.IsGeneralProgram(programTemplate))
            {
                slotKey = programSlot == ProgramSlot.P1 ? ".P1" : ".P2P3P4";
            }

            return "String.UserInstructionReport.ProgramsDescription." + programTemplate.Name + slotKey;
        }

        private string GetProgramDescription(ProgramSlot programSlot, string locale, string descriptionKey)
        {
            if (tinnitusSupport.Value.IsTinnitusOn(FittingSessionId, programSlot))
            {
                return stringResolver.Value.GetString("String.UserInstructionReport.ProgramChange.Tinnitus.Description", locale);
            }

            return stringResolver.Value.GetString(descriptionKey, locale);
        }

        /// <summary>
        /// Fills VolumeControl for each overview side that the snapshot also has. The
        /// synchronization flag lets a disabled side still show data when binaural coordination is
        /// on.
        /// </summary>
        private void InitializeVolumeControlInformation(string locale)
        {
            var volumeControl = overviews[LocalControlBehavior.VolumeControl];

            if (volumeControl == null)
            {
                return;
            }

            var isVolumeControlSynchronized = volumeControl.IsBinauralCoordinationEnabled;

            foreach (var side in volumeControl.Sides)
            {
                if (this.instrumentKeys.HasSide(side))
                {
                    var dataGroup = new HierarchicalUIData();
                    this.InitializeVolumeControlSideData(dataGroup, volumeControl, side, locale, isVolumeControlSynchronized);
                    this.VolumeControl[side] = dataGroup;
                }
            }

            if (volumeControl.BinauralCompatibleInstruments && volumeControl.IsEnabled.Left || volumeControl.IsEnabled.Right)
            {
                // The binaural notice is only created when binaural coordination is enabled on the
                // overview.
                if (volumeControl.IsBinauralCoordinationEnabled)
                {
                    VolumeControlBinauralNotice = new UIDataItem
                    {
                        LabelKey = "String.UserInstructionReport.VolumeControl.Binaural.Label",
                        Locale = locale,
                    };
                }
            }
        }

        /// <summary>
        /// A side is filled only when it is selected, the overview has an instrument there, and it
        /// has at least one item. The binaural notice is handled separately, for both ears at once.
        /// </summary>
        private void InitializeMuteData(string locale)
        {
            var mute = overviews[LocalControlBehavior.Mute];
            if (mute == null)
            {
                return;
            }

            foreach (var side in mute.Sides)
            {
                if (instrumentKeys.HasSide(side) && mute.HasInstrument[side] && mute[side].Items.Any())
                {
                    this.Mute[side] = InitializeMuteSideData(side, mute, locale);
                }
            }

            InitializeMuteBinauralNotice(locale);
        }

        /// <summary>
        /// Rechargeable instruments get a fixed row about the app, clip and remote control. Others
        /// get the overview's text, with a jingle graphic when MuteToneOnOff is enabled. The "as
        /// string" cast yields null when the description is not a string.
        /// </summary>
        private HierarchicalUIData InitializeMuteSideData(StrictSide side, LocalControlsOverview muteOverview, string locale)
        {
            var dataGroup = new HierarchicalUIData();
            if (instrumentKeys.Value(side).IsRechargeable())
            {
                dataGroup.Items.Add(new UIDataItem
                {
                    LabelKey = "String.UserInstructionReport.Mute.WithMobileAppConnectClipAndRemoteControl.Label",
                    Locale = locale,
                });
            }
            else
            {
                AddJingleItem(dataGroup, side, "MuteToneOnOff", muteOverview[side].Items.SingleOrDefault()?.Description as string, locale);
            }

            dataGroup.LabelKey = "String.UserInstructionReport.MuteInformation.Header";
            dataGroup.Locale = locale;

            return dataGroup;
        }

        private void InitializeMuteBinauralNotice(string locale)
        {
            if (!overviews[LocalControlBehavior.Mute].IsBinauralCoordinationEnabled)
            {
                return;
            }

            MuteBinauralNotice = new UIDataItem
            {
                LabelKey = "String.UserInstructionReport.MuteInformation.Header",
                DescriptionKey = "String.UserInstructionReport.Mute.Binaural.Label",
                Locale = locale,
            };
        }

        /// <summary>
        /// Only rechargeable sides that are selected, have an instrument in the overview and have
        /// at least one item get a shutdown section.
        /// </summary>
        private void InitializeShutdownData(string locale)
        {
            var shutdownOverview = overviews[LocalControlBehavior.Shutdown]; // ShutdownReportOverview's Behavior
            foreach (var side in shutdownOverview.Sides
                .Where(side =>
                    instrumentKeys.HasSide(side) &&
                    shutdownOverview.HasInstrument[side] &&
                    shutdownOverview[side].Items.Any() &&
                    instrumentKeys.Value(side).IsRechargeable()))
            {
                this.Shutdown[side] = InitializeShutdownSideData(side, shutdownOverview, locale);
            }
        }

        /// <summary>
        /// The group holds one row, labelled with the overview's single description for the side.
        /// </summary>
        private HierarchicalUIData InitializeShutdownSideData(StrictSide side, LocalControlsOverview shutdownOverview, string locale)
        {
            var dataGroup = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.ShutdownInformation.Header",
                Locale = locale,
            };

            dataGroup.Items.Add(new UIDataItem
            {
                Label = shutdownOverview[side].Items.SingleOrDefault()?.Description as string,
                Locale = locale,
            });

            return dataGroup;
        }

        /// <summary>
        /// IsCallControlOn looks at every trimmer regardless of side, so one enabled side is
        /// enough. A value such as "enable_spoken" does not count here.
        /// </summary>
        private void InitializeCallControlData(string locale)
        {
            IsCallControlOn = this.Trimmers.Any(trimmer =>
                (trimmer.Path.GetPart(TrimmerPathKey.Unit) == "LocalControl" && trimmer.Path.GetPart(TrimmerPathKey.Name) == "CallControlOnOff"
                || trimmer.Path.GetPart(TrimmerPathKey.Unit) == "EndUserSettings" && trimmer.Path.GetPart(TrimmerPathKey.Name) == "TapCallControlOnOff")
                && trimmer.Value == "Enable");

            // Every present side gets a group. It stays empty when no call-control item passes its
            // trimmer check.
            foreach (var side in instrumentKeys.StrictSides())
            {
                CallControl[side] = InitializeCallControlSideData(side, locale);
            }
        }

        /// <summary>
        /// Returns the first trimmer whose unit, name and side parts match. The side is compared as
        /// StrictSide.ToString(). Null means nothing was queried or fetched for that combination,
        /// and callers treat null as absent or disabled.
        /// </summary>
        private Trimmer GetTrimmer(string unit, string name, StrictSide side)
        {
            return Trimmers.FirstOrDefault(trimmer =>
                trimmer.Path.GetPart(TrimmerPathKey.Unit) == unit &&
                trimmer.Path.GetPart(TrimmerPathKey.Name) == name &&
                trimmer.Path.GetPart(TrimmerPathKey.Side) == side.ToString());
        }

        /// <summary>
        /// Adds rows in a fixed order: answer[0] and reject[0] are gated by the LocalControl
        /// CallControlOnOff trimmer, then answer[1] and reject[1] by the EndUserSettings
        /// TapCallControlOnOff trimmer. For example, two answer items with tap disabled give only
        /// the button answer row.
        /// </summary>
        private HierarchicalUIData InitializeCallControlSideData(StrictSide side, string locale)
        {
            var dataGroup = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.CallControlInformation.Header",
                Locale = locale,
            };

            // Items with an empty description are skipped. Otherwise AddLocalControlItem adds the
            // row only when the given trimmer is exactly "Enable".
            void AddCallControlElement(UIDataItem item, string graphicsKey, string trimmerUnit, string trimmerName)
            {
                string str = item.Description.ToString();
                if (!string.IsNullOrEmpty(str))
                {
                    AddLocalControlItem(dataGroup, side, trimmerName, str, locale, graphicsKey, trimmerUnit);
                }
            }

            var gen72TrimmersUnit = AudibleIndicatorsUnitName;

            // A side missing from the overview yields an empty collection, so the Any and Count
            // checks below simply add nothing.
            var answerCallControl =
                overviews[LocalControlBehavior.AnswerCall][side]?.Items ??
                new UICollection<UIDataItem>();

            // The answer beep uses the first notes graphic (index 0 gives UserInstruction.Notes1).
            // The decline beep below uses the jingle graphic instead.
            var answerBeepGraphicKey =
                IsTrimmerEnabled(GetTrimmer(gen72TrimmersUnit, "AnswerCallBeepOnOff", side)?.Value)
                    ? NotesGraphicKey(0)
                    : string.Empty;

            var rejectEndCall =
                overviews[LocalControlBehavior.RejectCall][side] /* RejectCallControlReportOverview's Behavior */?.Items ??
                new UICollection<UIDataItem>();

            var declineBeepGraphicKey = IsTrimmerEnabled(GetTrimmer(gen72TrimmersUnit, "DeclineEndCallBeepOnOff", side)?.Value)
                ? "UserInstruction.Jingle"
                : string.Empty;

            if (answerCallControl.Any())
            {
                AddCallControlElement(answerCallControl[0], answerBeepGraphicKey, "LocalControl", "CallControlOnOff");
            }

            if (rejectEndCall.Any())
            {
                AddCallControlElement(rejectEndCall[0], declineBeepGraphicKey, "LocalControl", "CallControlOnOff");
            }

            if (answerCallControl.Count >= 2)
            {
                AddCallControlElement(answerCallControl[1], answerBeepGraphicKey, "EndUserSettings", "TapCallControlOnOff");
            }

            if (rejectEndCall.Count >= 2)
            {
                AddCallControlElement(rejectEndCall[1], declineBeepGraphicKey, "EndUserSettings", "TapCallControlOnOff");
            }

            return dataGroup;
        }

        /// <summary>
        /// Skips the side when neither side is enabled, or when this side is disabled and volume
        /// control is not synchronized. For example, with left enabled, right disabled and
        /// synchronization on, the right side is still filled.
        /// </summary>
        private void InitializeVolumeControlSideData(HierarchicalUIData dataGroup, LocalControlsOverview overview, StrictSide side, string locale, bool isVolumeControlSynchronized)
        {
            if (overview == null || !overview.HasInstrument[side])
            {
                return;
            }


            if ((!overview.IsEnabled.Left && !overview.IsEnabled.Right) ||
                (!overview.IsEnabled.Value(side) && !isVolumeControlSynchronized))
            {
                return;
            }

            // With tinnitus on, a side is only shown if some program has microphone volume
            // control. That program list becomes the group description.
            var microphoneProgramSlots = tinnitusSupport.Value.MicrophoneVolumeControlPrograms(FittingSessionId).ToArray();

            if (IsTinnitusOn && !microphoneProgramSlots.Any())
            {
                return;
            }

            if (IsTinnitusOn)
            {
                dataGroup.Description = programInfoProvider.Value.GetProgramsDisplayString(microphoneProgramSlots, "String.UserInstructionReport.VolumeControl.Environmental.Label", locale);
            }

            var label = new UIDataItem
            {
                Label = overview[side]?.Items?.SingleOrDefault()?.Description?.ToString(),
                Locale = locale,
            };

            dataGroup.Items.Add(label);

            // The limit beep uses index 2 (UserInstruction.Notes3) and the preferred-volume beep
            // uses index 1 (UserInstruction.Notes2). Each row is added only when its trimmer is
            // enabled.
            AddAudibleIndicatorItem(dataGroup, side, "VolumeControlLimitOnOff", "VolumeControl.MinMaxVolume", 2, locale);

            AddAudibleIndicatorItem(dataGroup, side, "PreferredVolumeControlOnOff", "VolumeControl.PreferredVolume", 1, locale);

            HasVolumeControl = true;
        }

        /// <summary>
        /// Mirrors the standard volume-control step using the tinnitus overview. Each selected
        /// overview side gets a group, and the binaural notice depends on compatibility plus
        /// coordination.
        /// </summary>
        private void InitializeVolumeControlTinnitusInformation(string locale)
        {
            var volumeControl = tinnitusOverviews[LocalControlBehavior.VolumeControl];

            if (volumeControl == null)
            {
                return;
            }

            foreach (var side in volumeControl.Sides)
            {
                if (this.instrumentKeys.HasSide(side))
                {
                    var dataGroup = new HierarchicalUIData();
                    InitializeVolumeControlTinnitusSideData(dataGroup, volumeControl, side, locale);
                    TinnitusVolumeControl[side] = dataGroup;
                }
            }

            if (volumeControl.BinauralCompatibleInstruments && volumeControl.IsBinauralCoordinationEnabled)
            {
                TinnitusVolumeControlBinauralNotice = new UIDataItem
                {
                    LabelKey = "String.UserInstructionReport.VolumeControl.Tinnitus.Binaural.Label",
                    Locale = locale,
                };

                HasTinnitusVolumeControl = true;
            }
        }

        /// <summary>
        /// Unlike the standard side data, there is no synchronization fallback: the side itself
        /// must be enabled. The label lists the active tinnitus program slots.
        /// </summary>
        private void InitializeVolumeControlTinnitusSideData(HierarchicalUIData dataGroup, LocalControlsOverview overview, StrictSide side, string locale)
        {
            if (overview == null || !overview.HasInstrument[side] || !overview.IsEnabled.Value(side))
            {
                return;
            }

            var tinnitusProgramSlots = this.tinnitusSupport.Value.GetActiveTinnitusProgramSlots(FittingSessionId).ToArray();

            var tinnitusSummary = programInfoProvider.Value.GetProgramsDisplayString(tinnitusProgramSlots, "String.UserInstructionReport.VolumeControl.Tinnitus.Label", locale);
            dataGroup.Label = tinnitusSummary;

            dataGroup.Description = overview[side]?.Items?.SingleOrDefault()?.Description;

            // Uses the tinnitus-specific limit and preferred trimmers with the same notes
            // numbering as the standard volume control.
            AddAudibleIndicatorItem(dataGroup, side, "TinnitusVolumeControlLimitOnOff", "VolumeControl.MinMaxVolume", 2, locale);

            AddAudibleIndicatorItem(dataGroup, side, "TinnitusPreferredVolumeControlOnOff", "VolumeControl.PreferredVolume", 1, locale);

            HasTinnitusVolumeControl = true;
        }

        /// <summary>
        /// A side gets the shared header when either volume-control section has items on that side,
        /// or when any volume-control notice exists. A null group makes the lifted "Count &gt; 0"
        /// comparison false rather than throwing.
        /// </summary>
        private void InitializeVolumeControlHeaders(string locale)
        {
            var volumeControl = overviews[LocalControlBehavior.VolumeControl];

            if (volumeControl == null)
            {
                return;
            }

            foreach (var side in volumeControl.Sides)
            {
                if ((VolumeControl[side]?.Items?.Count > 0 || VolumeControlBinauralNotice != null) ||
                    (TinnitusVolumeControl[side]?.Items?.Count > 0 || TinnitusVolumeControlBinauralNotice != null))
                {
                    VolumeControlHeader[side] = new HierarchicalUIData
                    {
                        LabelKey = "String.UserInstructionReport.VolumeControlInformation.Header",
                        Locale = locale,
                    };
                }
            }
        }

        /// <summary>
        /// Every present side gets a warning group, even when no audible indicator is enabled.
        /// </summary>
        private void InitializeWarningInformation(string locale)
        {
            foreach (var side in instrumentKeys.StrictSides())
            {
                var dataGroup = new HierarchicalUIData();
                InitializeWarningSideData(dataGroup, side, locale);
                Warnings[side] = dataGroup;
            }
        }

        /// <summary>
        /// The whole section exists only when the SeusDisplayForNoGraphics toggle is on. Otherwise
        /// AdditionalIndicators stays unassigned.
        /// </summary>
        private void InitializeAdditionalIndicators(string locale)
        {
            if (!IsFeatureEnabled(FeatureName.SeusDisplayForNoGraphics))
            {
                return;
            }

            foreach (var side in instrumentKeys.StrictSides())
            {
                var dataGroup = new HierarchicalUIData();
                InitializeAdditionalIndicatorsSideData(dataGroup, side, locale);
                AdditionalIndicators[side] = dataGroup;
            }
        }

        /// <summary>
        /// The Gen61 spoken row reads the IndicatorGeneral unit, so it can only appear when that
        /// unit was the one queried. The tonal low-battery row is dropped when spoken notification
        /// is available, so the report never shows both.
        /// </summary>
        private void InitializeWarningSideData(HierarchicalUIData dataGroup, StrictSide side, string locale)
        {
            dataGroup.LabelKey = "String.UserInstructionReport.WarningInformation.Header";

            dataGroup.Locale = locale;

            bool isGen61UtlNotificationAvailable = isUtlSpokenNotificationAvailable.Value(side);

            if (isGen61UtlNotificationAvailable)
            {
                AddBatteryLowGen61AudibleIndicatorItem(dataGroup, side, "BatteryPreWarningBeepOnOff", "LowBattery", 0, locale);
            }

            // When every selected instrument is generation 7.2 or later and the toggle is on, this
            // reads the EndUserSettings trimmers and can show a voice icon. Otherwise the shared
            // audible unit is used and notes are always shown.
            if (instrumentKeys.All(k => k.IsGenerationOrLater(7, 2)) && IsFeatureEnabled(FeatureName.SeusDisplayForNoGraphics))
            {
                // The notes indexes map to UserInstruction.Notes3 for low battery and
                // UserInstruction.Notes4 for change battery and shutdown, unless the trimmer is
                // spoken.
                AddSeusAudibleIndicatorItem(dataGroup, side, "BatteryPreWarningBeepOnOff", "LowBattery", 2, locale);
                AddSeusAudibleIndicatorItem(dataGroup, side, "BatteryFinalWarningBeepOnOff", "ChangeBattery", 3, locale);
                AddSeusAudibleIndicatorItem(dataGroup, side, "ShutdownBeepOnOff", "Shutdown", 3, locale);
            }
            else
            {
                if (isGen61UtlNotificationAvailable == false)
                {
                    AddAudibleIndicatorItem(dataGroup, side, "BatteryPreWarningBeepOnOff", "LowBattery", 2, locale);
                }
                AddAudibleIndicatorItem(dataGroup, side, "BatteryFinalWarningBeepOnOff", "ChangeBattery", 3, locale);
                AddAudibleIndicatorItem(dataGroup, side, "ShutdownBeepOnOff", "Shutdown", 3, locale);
            }
        }

        /// <summary>
        /// Only reached with the toggle on. Here, all keys at 7.2 or later means the queried unit
        /// is EndUserSettings, which is the unit the Seus rows read.
        /// </summary>
        private void InitializeAdditionalIndicatorsSideData(HierarchicalUIData dataGroup, StrictSide side, string locale)
        {
            dataGroup.LabelKey = "String.UserInstructionReport.AdditionalIndicators.Header";

            dataGroup.Locale = locale;

            if (this.instrumentKeys.All(k => k.IsGenerationOrLater(7, 2)))
            {
                AddSeusAudibleIndicatorItem(dataGroup, side, "ErrorModeBeepAvailable", "ServiceRepairMode", 2, locale);
                AddSeusAudibleIndicatorItem(dataGroup, side, "FlightModeBeepAvailable", "FlightMode.FromGen7", 3, locale);
                AddSeusAudibleIndicatorItem(dataGroup, side, "BatteryStartupPackageOnOff", "StartupBatteryStatus", 3, locale);
            }
            else
            {
                AddAudibleIndicatorItem(dataGroup, side, "ErrorModeBeepAvailable", "ServiceRepairMode", 2, locale);
                // The plain FlightMode text is used only when every key is earlier than 7.1. For
                // example, a pair of 6.x and 7.1 instruments uses the FromGen7 text.
                string flightModeDescriptionKey = this.instrumentKeys.All(k => k.IsGenerationEarlierThan(7, 1)) ? "FlightMode" : "FlightMode.FromGen7";
                AddAudibleIndicatorItem(dataGroup, side, "FlightModeBeepAvailable", flightModeDescriptionKey, 3, locale);
            }
        }

        /// <summary>
        /// Reads the trimmer from EndUserSettings whatever the computed unit is. It adds nothing
        /// when the value is empty or not an enabled value, and shows the voice icon for
        /// "enable_spoken" and a notes graphic otherwise.
        /// </summary>
        private void AddSeusAudibleIndicatorItem(IHierarchicalUIData dataGroup, StrictSide side, string trimmerName, string label, int notesIndex, string locale)
        {
            if (IsInvalidValue(GetTrimmer("EndUserSettings", trimmerName, side), out var trimmerValue) || !IsTrimmerEnabled(trimmerValue))
            {
                return;
            }

            var dataItem = new UIDataItem
            {
                LabelKey = "String.UserInstructionReport." + label + ".Label",
                GraphicKey = trimmerValue == "enable_spoken" ? "AudibleIndicators.Voice" : NotesGraphicKey(notesIndex),
                Locale = locale,
            };

            dataGroup.Items.Add(dataItem);
        }

        /// <summary>
        /// The row uses the spoken-notification label and no graphic. The trimmer is looked up only
        /// under IndicatorGeneral.
        /// </summary>
        private void AddBatteryLowGen61AudibleIndicatorItem(IHierarchicalUIData dataGroup, StrictSide side, string trimmerName, string label, int notesIndex, string locale)
        {
            if (IsInvalidValue(GetTrimmer("IndicatorGeneral", trimmerName, side), out var trimmerValue) || !IsTrimmerEnabled(trimmerValue))
            {
                return;
            }

            var dataItem = new UIDataItem
            {
                LabelKey = "String.UserInstructionReport." + label + ".SpokenNotification.Label",
                GraphicKey = null,
                Locale = locale,
            };

            dataGroup.Items.Add(dataItem);
        }

        /// <summary>
        /// Uses the computed audible unit and always shows a notes graphic, even when the value is
        /// "enable_spoken".
        /// </summary>
        private void AddAudibleIndicatorItem(IHierarchicalUIData dataGroup, StrictSide side, string trimmerName, string label, int notesIndex, string locale)
        {
            if (IsInvalidValue(GetTrimmer(AudibleIndicatorsUnitName, trimmerName, side), out var trimmerValue) || !IsTrimmerEnabled(trimmerValue))
            {
                return;
            }

            var dataItem = new UIDataItem
            {
                LabelKey = "String.UserInstructionReport." + label + ".Label",
                GraphicKey = NotesGraphicKey(notesIndex),
                Locale = locale,
            };

            dataGroup.Items.Add(dataItem);
        }

        /// <summary>
        /// Returns true for a missing trimmer or an empty value, and hands the value out either
        /// way, so callers can test it further without a second lookup.
        /// </summary>
        private static bool IsInvalidValue(Trimmer trimmer, out string trimmerValue)
        {
            trimmerValue = trimmer?.Value;
            return string.IsNullOrEmpty(trimmerValue);
        }

        /// <summary>
        /// Graphics are numbered from one, so index 0 gives "UserInstruction.Notes1" and index 3
        /// gives "UserInstruction.Notes4".
        /// </summary>
        protected static string NotesGraphicKey(int index)
        {
            return "UserInstruction.Notes" + (index + 1).ToString();
        }

        /// <summary>
        /// Always adds the row. Only the graphic depends on the trimmer, and it stays empty when
        /// the trimmer is missing or not enabled.
        /// </summary>
        private void AddJingleItem(HierarchicalUIData dataGroup, StrictSide side, string trimmerName, string label, string locale)
        {
            var trimmer = GetTrimmer(AudibleIndicatorsUnitName, trimmerName, side);

            var dataItem = new UIDataItem
            {
                Label = label,
                GraphicKey = !IsTrimmerEnabled(trimmer?.Value) ? string.Empty : "UserInstruction.Jingle",
                Locale = locale,
            };

            dataGroup.Items.Add(dataItem);
        }

        /// <summary>
        /// Unlike AddJingleItem, the row is added only when the trimmer value is exactly "Enable".
        /// A null graphics key becomes an empty string.
        /// </summary>
        private void AddLocalControlItem(HierarchicalUIData dataGroup, StrictSide side, string trimmerName, string label, string locale, string graphicsKey, string trimmerUnit = "LocalControl")
        {
            var trimmer = GetTrimmer(trimmerUnit, trimmerName, side);
            if (trimmer?.Value == "Enable")
            {
                var dataItem = new UIDataItem { Label = label, Locale = locale, GraphicKey = graphicsKey ?? string.Empty };
                dataGroup.Items.Add(dataItem);
            }
        }

        /// <summary>
        /// When the program supports LED indication, it adds index + 1 Warning entries followed by
        /// one EnergySaving entry. For example, the third program (index 2) gives three Warning
        /// entries and one EnergySaving entry. Each entry's Id is the type name, which
        /// ExtractLedLight later parses for the legend.
        /// </summary>
        private void InitializeLedProgram(HierarchicalUIData dataGroup, int index, SlotConfiguration instrumentProgram, SlotDescription customLabelSlot, StrictSide side, string locale)
        {
            var program = new LedLightUIData
            {
                Label = programLabelsCreator.GetProgramLabel(instrumentProgram, customLabelSlot, false, out _),
                Locale = locale,
            };

            var programTemplate = instrumentProgram?.ProgramValue;

            var currentInstrumentKey = instrumentKeys.Value(side);
            var indicationSupportedByProgram = programInfoProvider.Value.IsLedIndicationSupportedByProgram(programTemplate, currentInstrumentKey);

            if (indicationSupportedByProgram)
            {
                var warningColor = LedLightType.Warning.ToString();
                for (int k = 0; k <= index; k++)
                {
                    program.Items.Add(new UIDataItem
                    {
                        Id = warningColor,
                        GraphicKey = warningColor,
                    });
                }

                var energySavingColor = LedLightType.EnergySaving.ToString();
                program.Items.Add(new UIDataItem
                {
                    Id = energySavingColor,
                    GraphicKey = energySavingColor,
                });
            }

            dataGroup.Items.Add(program);
        }

        /// <summary>
        /// Only sides present in both the program configuration and the snapshot get a
        /// listening-state group, and each group always carries the header.
        /// </summary>
        private void InitializeLedListeningState(string locale)
        {
            var programsConfiguration = this.programManager.Value.GetCurrentConfiguration(FittingSessionId);

            var slotDescriptions = customLabels.Value.GetCustomLabelsForLocale(locale);

            foreach (var side in programsConfiguration.StrictSides())
            {
                if (instrumentKeys.HasSide(side))
                {
                    var dataGroup = new HierarchicalUIData { LabelKey = "String.UserInstructionReport.LedLightListeningState.Header", Locale = locale };
                    InitializeLedListeningStateSide(dataGroup, programsConfiguration.Value(side), slotDescriptions, side, locale);
                    this.LedListeningState[side] = dataGroup;
                }
            }
        }

        private void InitializeLedListeningStateSide(HierarchicalUIData dataGroup, InstrumentPrograms instrumentPrograms, SlotDescription[] slotDescriptions, StrictSide side, string locale)
        {
            // "== true" treats a missing trimmer the same as a disabled one.
            bool blinkingPrograms = CheckVisualIndicatorTrimmer("ProgramBlinkingOnOff", side) == true;
            bool blinkingMute = CheckVisualIndicatorTrimmer("MuteBlinkingOnOff", side) == true;
            bool blinkingFlightMode = CheckVisualIndicatorTrimmer("FlightModeBlinkingOnOff", side) == true;

            bool showPrograms = blinkingPrograms && instrumentPrograms?.Programs != null && instrumentPrograms.Programs.Length > 0;

            // If nothing blinks, the group keeps only its header and no items, so
            // SubSectionHasItems reports it as empty.
            if (!showPrograms && !blinkingMute && !blinkingFlightMode)
            {
                return;
            }

            // A missing continuous-blinking trimmer defaults to continuous. Only an explicit
            // non-"Enable" value selects the three-cycle text.
            bool continuousBlinking = CheckVisualIndicatorTrimmer("ContinuousBlinkingOnOff", side) ?? true;

            dataGroup.DescriptionKey = continuousBlinking ? "String.UserInstructionReport.LedOperationMode.Continuous" : "String.UserInstructionReport.LedOperationMode.ThreeCycles";

            if (showPrograms)
            {
                for (int i = 0; i < instrumentPrograms.Programs.Length; i++)
                {
                    var programSlot = ProgramManagerHelper.ToProgramSlot(i);

                    var slotDescription = slotDescriptions != null ? slotDescriptions.SingleOrDefault(c => c.SlotId == programSlot) : null;

                    InitializeLedProgram(dataGroup, i, instrumentPrograms.Programs[i], slotDescription, side, locale);
                }
            }

            // Both special rows use the continuous warning color for this side's instrument.
            var warningColor = LedLightSupport.GetWarningColor(instrumentKeys.Value(side), LedBlinkingLength.Continuous);

            if (blinkingMute)
            {
                // Mute is shown as Warning, the warning color, then EnergySaving. Flight mode
                // below repeats the warning color once more.
                dataGroup.Items.Add(new LedLightUIData(LedLightType.Warning, warningColor, LedLightType.EnergySaving)
                {
                    LabelKey = "String.UserInstructionReport.SpecialProgram.Mute",
                    Locale = locale
                });
            }

            if (blinkingFlightMode)
            {
                dataGroup.Items.Add(new LedLightUIData(LedLightType.Warning, warningColor, warningColor, LedLightType.EnergySaving)
                {
                    LabelKey = "String.UserInstructionReport.SpecialProgram.FlightMode" + Gen7Postfix,
                    Locale = locale
                });
            }
        }

        /// <summary>
        /// Returns ".FromGen7" when the selected generation is 7.0 or later, and an empty string
        /// otherwise.
        /// </summary>
        private string Gen7Postfix
        {
            get
            {
                string postfix = string.Empty;

                if (selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                {
                    postfix = ".FromGen7";
                }
                return postfix;
            }
        }

        /// <summary>
        /// Both sides are assigned, possibly with null, without checking the snapshot. A side with
        /// none of the three blinking trimmers enabled becomes null.
        /// </summary>
        private void InitializeLedVolumeAdjustments(string locale)
        {
            LedVolumeAdjustments.Left = InitializeLedVolumeAdjustments(StrictSide.Left, locale);
            LedVolumeAdjustments.Right = InitializeLedVolumeAdjustments(StrictSide.Right, locale);
        }

        /// <summary>
        /// Returns null unless at least one of the preferred, limit or step blinking trimmers is
        /// exactly "Enable". Each enabled one adds a single row: Startup for preferred, the
        /// continuous warning color for the limit, and Warning for a step.
        /// </summary>
        private HierarchicalUIData InitializeLedVolumeAdjustments(StrictSide side, string locale)
        {
            var preferredVolumeControlBlinking = CheckVisualIndicatorTrimmer("PreferredVolumeControlBlinkingOnOff", side) == true;
            var volumeControlLimitBlinking = CheckVisualIndicatorTrimmer("VolumeControlLimitBlinkingOnOff", side) == true;
            var volumeControlStepBlinking = CheckVisualIndicatorTrimmer("VolumeControlStepBlinkingOnOff", side) == true;

            if (!preferredVolumeControlBlinking && !volumeControlLimitBlinking && !volumeControlStepBlinking)
            {
                return null;
            }

            var retval = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.LedLightVolumeAdjustments.Header",

                // Volume adjustments are always blinking in one sequence.
                DescriptionKey = "String.UserInstructionReport.LedOperationMode.OneSequence",

                Locale = locale,
            };

            if (preferredVolumeControlBlinking)
            {
                retval.Items.Add(new LedLightUIData(LedLightType.Startup)
                {
                    LabelKey = "String.UserInstructionReport.LedLightVolumeAdjustments.PreferredVolume",
                    Locale = locale
                });
            }

            if (volumeControlLimitBlinking)
            {
                var color = LedLightSupport.GetWarningColor(instrumentKeys.Value(side), LedBlinkingLength.Continuous);
                retval.Items.Add(new LedLightUIData(color)
                {
                    LabelKey = "String.UserInstructionReport.LedLightVolumeAdjustments.MinMaxVolume",
                    Locale = locale
                });
            }

            if (volumeControlStepBlinking)
            {
                retval.Items.Add(new LedLightUIData(LedLightType.Warning)
                {
                    LabelKey = "String.UserInstructionReport.LedLightVolumeAdjustments.VolumeUpDown",
                    Locale = locale
                });
            }

            return retval;
        }

        /// <summary>
        /// Returns null when neither blinking trimmer is on. Low battery shows six continuous
        /// warning-color blinks, and error mode shows four cyclic ones.
        /// </summary>
        private HierarchicalUIData InitializeLedWarningsContinuouslyRepeated(string locale, StrictSide side, bool errorModeBlinkingTrimmer, bool batteryPreWarningBlinkingTrimmer)
        {
            if (!errorModeBlinkingTrimmer && !batteryPreWarningBlinkingTrimmer)
            {
                return null;
            }

            var retval = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.LedLightWarnings.Header",
                Locale = locale,
                DescriptionKey = "String.UserInstructionReport.LedOperationMode.Continuous",
            };

            if (batteryPreWarningBlinkingTrimmer)
            {
                var warningColor = LedLightSupport.GetWarningColor(instrumentKeys.Value(side), LedBlinkingLength.Continuous);
                retval.Items.Add(new LedLightUIData(warningColor, warningColor, warningColor, warningColor, warningColor, warningColor)
                {
                    LabelKey = "String.UserInstructionReport.LedLightWarnings.BatteryLow",
                    Locale = locale
                });
            }

            if (errorModeBlinkingTrimmer)
            {
                var warningColor = LedLightSupport.GetWarningColor(instrumentKeys.Value(side), LedBlinkingLength.Cyclic);

                retval.Items.Add(new LedLightUIData(warningColor, warningColor, warningColor, warningColor)
                {
                    LabelKey = "String.UserInstructionReport.LedLightWarnings.ErrorMode",
                    Locale = locale
                });
            }

            return retval;
        }

        /// <summary>
        /// Returns null when neither trimmer is on. For generation 7.0 or later, the startup row is
        /// added even if only shutdown blinking is on.
        /// </summary>
        private HierarchicalUIData InitializeLedOtherOneSequence(string locale, StrictSide side, bool startupBlinkingTrimmer, bool shutDownBlinkingTrimmer)
        {
            if (!startupBlinkingTrimmer && !shutDownBlinkingTrimmer)
            {
                return null;
            }

            var retval = new HierarchicalUIData
            {
                LabelKey = "String.UserInstructionReport.LedOther.Header",

                Locale = locale,

                // Always blinking in one sequence.
                DescriptionKey = "String.UserInstructionReport.LedOperationMode.OneSequence",
            };

            var hiGeneration7OrLater = selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0));

            if (startupBlinkingTrimmer || hiGeneration7OrLater)
            {
                // Generation 7.0 or later shows one Startup blink, and earlier generations show
                // two.
                var colors = hiGeneration7OrLater ? new[] { LedLightType.Startup } : new[] { LedLightType.Startup, LedLightType.Startup };

                retval.Items.Add(new LedLightUIData(colors)
                {
                    LabelKey = "String.UserInstructionReport.LedOther.StartUp",
                    Locale = locale
                });
            }

            if (shutDownBlinkingTrimmer)
            {
                // Shutdown is shown with a single cyclic warning color.
                var warningColor = LedLightSupport.GetWarningColor(instrumentKeys.Value(side), LedBlinkingLength.Cyclic);
                retval.Items.Add(new LedLightUIData(warningColor)
                {
                    LabelKey = "String.UserInstructionReport.LedOther.ShutDown",
                    Locale = locale
                });
            }

            return retval;
        }

        private void InitializeLedWarnings(string locale)
        {
            InitializeLedWarnings(locale, StrictSide.Left);
            InitializeLedWarnings(locale, StrictSide.Right);
        }

        private void InitializeLedOther(string locale)
        {
            InitializeLedOther(locale, StrictSide.Left);
            InitializeLedOther(locale, StrictSide.Right);
        }

        /// <summary>
        /// Reads both warning blink trimmers for the side, then builds or clears the side's
        /// subsection from them.
        /// </summary>
        private void InitializeLedWarnings(string locale, StrictSide side)
        {
            bool errorBlinking = CheckVisualIndicatorTrimmer("ErrorModeBlinkingOnOff", side) == true;
            bool batteryPreWarningBlinking = CheckVisualIndicatorTrimmer("BatteryPreWarningBlinkingOnOff", side) == true;

            LedWarningsContinuouslyRepeated[side] = InitializeLedWarningsContinuouslyRepeated(locale, side, errorBlinking, batteryPreWarningBlinking);
        }

        /// <summary>
        /// Reads the startup and shutdown blink trimmers for the side and stores the resulting
        /// subsection, which may be null.
        /// </summary>
        private void InitializeLedOther(string locale, StrictSide side)
        {
            bool startupBlinking = CheckVisualIndicatorTrimmer("StartupBlinkingOnOff", side) == true;
            bool shutdownBlinking = CheckVisualIndicatorTrimmer("ShutdownBlinkingOnOff", side) == true;

            LedOtherOneSequence[side] = InitializeLedOtherOneSequence(locale, side, startupBlinking, shutdownBlinking);
        }

        /// <summary>
        /// Parses an item's Id back into a LedLightType. Enum.TryParse also accepts numeric
        /// strings, and an Id that does not parse yields null, so that item is left out of the
        /// legend.
        /// </summary>
        private LedLightType? ExtractLedLight(UIDataItem dataItem)
        {
            LedLightType led;

            if (Enum.TryParse(dataItem.Id, out led))
            {
                return led;
            }

            return null;
        }

        /// <summary>
        /// An empty or missing battery size from the instrument id shows the NotPresent text.
        /// Otherwise the battery part of the localized instrument name is used.
        /// </summary>
        protected virtual UIDataItem CreateBatteryData(string locale, InstrumentKey instrumentKey, InstrumentNameHelper instrumentNameHelper)
        {
            return new UIDataItem
            {
                LabelKey = "String.UserInstructionReport.BatterySize.Label",
                Locale = locale,
                Description = string.IsNullOrEmpty(BusinessLogic.HipcConfigurationExtensions.BatterySize(instrumentKey.InstrumentId)) ? stringResolver.Value.GetString("String.Common.BatterySize.NotPresent", locale) : instrumentNameHelper.GetNamePartValue(instrumentKey, InstrumentNameHelper.NamePart.Battery, locale)
            };
        }

        /// <summary>
        /// Gathers the groups from all four LED subsections, then their HierarchicalUIData children
        /// and those children's items. Each item's Id is parsed into a LED type, duplicates are
        /// removed, and the result is sorted by enum value. One legend row is built per type, for
        /// example Warning and EnergySaving each appearing once.
        /// </summary>
        private void SetLedLightLegend(string locale)
        {
            LedLegend = new ObservableCollection<UIDataItem>(
                LedListeningState
                    .Union(LedVolumeAdjustments)
                    .Union(LedWarningsContinuouslyRepeated)
                    .Union(LedOtherOneSequence)
                    .SelectMany(c => c.Items)
                    .Where(i => i is HierarchicalUIData)
                    .Cast<HierarchicalUIData>()
                    .SelectMany(c => c.Items)
                    .Select(ExtractLedLight)
                    .Where(e => e.HasValue)
                    .Select(e => e.Value)
                    .Distinct()
                    .OrderBy(t => (int)t)
                    .Select(t => new UIDataItem
                    {
                        LabelKey = string.Format(CultureInfo.InvariantCulture, "String.UserInstructionReport.LedLightType.{0}.Description", t),
                        GraphicKey = t.ToString(),
                        Locale = locale
                    }));
        }

        /// <summary>
        /// Three-valued: null when the IndicatorVisual trimmer is missing, true only for exactly
        /// "Enable", false for any other value.
        /// </summary>
        private bool? CheckVisualIndicatorTrimmer(string name, StrictSide side)
        {
            var trimmer = GetTrimmer("IndicatorVisual", name, side);
            return trimmer == null ? (bool?)null : trimmer.Value == "Enable";
        }

        /// <summary>
        /// Null subsections, null side groups and null item collections all count as empty.
        /// </summary>
        private static bool SubSectionHasItems(ObservableSideable<HierarchicalUIData> subSection)
        {
            return
                subSection?.Left?.Items?.Any() == true ||
                subSection?.Right?.Items?.Any() == true;
        }

        /// <summary>
        /// Each subsection flag is true when either side's group has items. The overall LED section
        /// shows if any subsection shows.
        /// </summary>
        private void SetLedSectionVisibility()
        {
            ShowLedListeningStateSubSection = SubSectionHasItems(LedListeningState);

            ShowLedVolumeAdjustmentsSubSection = SubSectionHasItems(LedVolumeAdjustments);

            ShowLedWarningsSubSection = SubSectionHasItems(LedWarningsContinuouslyRepeated);

            ShowLedOtherSubSection = SubSectionHasItems(LedOtherOneSequence);

            ShowLedSection =
                ShowLedListeningStateSubSection ||
                ShowLedVolumeAdjustmentsSubSection ||
                ShowLedWarningsSubSection ||
                ShowLedOtherSubSection;
        }
    }
}
