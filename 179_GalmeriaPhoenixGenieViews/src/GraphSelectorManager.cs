namespace Galmeria.Phoenix.GenieViews
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Application.ApplicationCore;
    using Application.BusinessTierFacade;
    using BusinessLogic;
    using BusinessLogic.FeedbackLimitManager;
    using BusinessLogic.ProgramManager;
    using BusinessLogic.ResponseManager;
    using BusinessLogic.TrimmerManager;
    using CommonUI;
    using CommonUI.Preferences;
    using Composition;
    using Preferences;

    using CommonUI.Support;
    using CommonUI.Support.AutoFit;
    using CommonUI.Support.Preferences;
    using CommonUI.Support.Preferences.Enums;
    using CommonUI.Support.Tinnitus;
    using ApplicationService.LoggingService;
    using global::Phoenix.Serialize;

    [Export(new[] { typeof(IGraphSelectorManager) }, IsSingleton = true)]
    public partial class GraphSelectorManager : IGraphSelectorManager
    {
        // Group id of the synthetic curve type group built by GetCurveTypes; it is the key for the
        // chosen curve type in every selected-options dictionary and the suffix of the
        // "{configurationId}.CurveType" command.
        private const string CurveTypeGroupId = "CurveType";

        // Built in the constructor on top of the preference manager; every stored selection is
        // read, written and reset through it, keyed by group id and persistence id.
        private readonly GraphConfigurationStorage graphConfigurationStorage;

        // The services are held as Lazy and resolved on first Value access; the constructor itself
        // already resolves the event aggregator (through Subscribe) and the condition catalog
        // (through RegisterConfigurationIndependentConditions).
        private readonly Lazy<ICommandCatalog> commandCatalog;
        private readonly Lazy<IConditionCatalog> conditionCatalog;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IFeedbackLimitManager> feedbackLimitsManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IResponseManager> responseManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
        // Not readonly: OnSessionDataLoaded swaps in a fresh Lazy, so the next
        // GetSupportedCurveTypes call asks the response manager again.
        private Lazy<SupportedResponseCurves> allSupportedResponseCurves;

        // Owners passed to GetFirstActiveSession; most event handlers act only when the event's
        // session id equals the session this returns.
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners =
        [
            TemporarySessionOwner.CommonOwners.Acoustics
        ];

        // Layout per configuration id as loaded from the configuration document, with command keys
        // assigned during registration; a missing layout is stored as null. Callers receive
        // serialized clones from GetGraphSelectorLayout, so trimming options for display leaves
        // these entries intact.
        private readonly IDictionary<string, GraphSelectorLayout> graphSelectorLayouts
            = new Dictionary<string, GraphSelectorLayout>();

        // Possible option groups per configuration id and program slot, filled by
        // GetPossibleOptions, including empty arrays when nothing is available. It is cleared on
        // curve type changes, program state changes, coupler or input level preference changes,
        // session loads, side selection changes and restores.
        private readonly IDictionary<SelectorOptionsKey, GraphSelectorOptionGroup[]> graphSelectorOptionGroups
            = new Dictionary<SelectorOptionsKey, GraphSelectorOptionGroup[]>();

        // Selected option ids per configuration id, then per group id. Toggle groups map to null
        // when off and to an empty array when on. Cleared after any stored selection changes, so
        // the next GetSelectedOptions rebuilds it from storage.
        private readonly IDictionary<string, IDictionary<string, string[]>> selectedOptionsCache
            = new Dictionary<string, IDictionary<string, string[]>>();

        // Set while SetOption writes to storage, so OnPreferenceChanged skips its "Graph" branch
        // for changes that arrive while the flag is set.
        private bool suppressPreferenceChangedNotification;

        private GraphType[] notSelectableGraphs;

        // Graph types that get no highlight curve. The preference is read on first use and then
        // reused; if the preference returns null, the field stays null and the next access reads
        // it again.
        private GraphType[] NotSelectableFrequencyRangeGraphs
        {
            get
            {
                if (notSelectableGraphs == null)
                {
                    var path = new PreferencePath { Category = "Graph", Element = "NotSelectableFrequencyRangeGraphs" };
                    notSelectableGraphs = preferenceManager.Value.GetPreference<GraphType[]>(path);
                }
                return notSelectableGraphs;
            }
        }

        // Curve types kept in the curve type group even when the response manager does not report
        // them.
        private readonly GraphType[] nonHiResponseGraphTypes = new[] { GraphType.ClfsGraph };

        // Null means unknown; the handlers for trimmer LimitSource changes, session loads, side
        // selection changes, requery and finished feedback measurements reset it.
        private bool? hasFeedbackMeasurementCache;
        // True when at least one available side reports a Measured feedback limit source, read for
        // Program1 in the first active session whatever program is active. With no available sides
        // Any gives false.
        private bool HasFeedbackMeasurement
        {
            get
            {
                if (hasFeedbackMeasurementCache.HasValue)
                {
                    return hasFeedbackMeasurementCache.Value;
                }
                var sessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
                hasFeedbackMeasurementCache = selectionSupport.Value.AvailableSides
                    .Any(side => feedbackLimitsManager.Value.GetSource(sessionId, side, ProgramSlot.Program1) == FeedbackLimitSource.Measured);
                return hasFeedbackMeasurementCache.Value;
            }
        }


        // Null means unknown; reset on Gain/Headroom trimmer changes, session loads, side
        // selection changes, requery and finished feedback measurements.
        private bool? isBeeEnhancedHearingInstrumentCache;
        // Equals IsHeadroomTrimmerAvailable, computed once and cached; it is one of the inputs of
        // the CanShowFeedbackCurve condition.
        private bool IsBeeEnhancedHearingInstrument
        {
            get
            {
                if (isBeeEnhancedHearingInstrumentCache.HasValue)
                {
                    return isBeeEnhancedHearingInstrumentCache.Value;
                }
                isBeeEnhancedHearingInstrumentCache = IsHeadroomTrimmerAvailable();
                return isBeeEnhancedHearingInstrumentCache.Value;
            }
        }

        // Cached result of the CanShowFeedbackCurve condition; only InvalidateCanShowFeedback
        // clears it, and the condition recomputes it on its next call.
        private bool? canShowFeedback;

        // Stores the lazy services, creates the configuration storage, prepares the session-wide
        // response curve lookup, subscribes the event handlers and registers the two
        // configuration-independent conditions. No layout is loaded and no command registered
        // here; that happens per configuration id on the first GetGraphSelectorLayout call.
        [ImportingConstructor]
        public GraphSelectorManager(
            Lazy<ICommandCatalog> commandCatalog,
            Lazy<IConditionCatalog> conditionCatalog,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFeedbackLimitManager> feedbackLimitsManager,
            Lazy<IProgramManager> programManager,
            Lazy<IResponseManager> responseManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            ILogging<GraphSelectorManager> logging)
        {
            this.commandCatalog = commandCatalog;
            this.conditionCatalog = conditionCatalog;
            this.eventAggregator = eventAggregator;
            this.feedbackLimitsManager = feedbackLimitsManager;
            this.programManager = programManager;
            this.responseManager = responseManager;
            this.preferenceManager = preferenceManager;
            this.trimmerManager = trimmerManager;
            this.temporarySessionManager = temporarySessionManager;
            this.tinnitusSupport = tinnitusSupport;
            this.configurationManagerSupport = configurationManagerSupport;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.programInfoProvider = programInfoProvider;
            this.autoFitPreferenceManager = autoFitPreferenceManager;

            // The storage receives the Lazy preference manager itself, not its Value.
            graphConfigurationStorage = new GraphConfigurationStorage(preferenceManager);
            this.logging = logging;

            // Computed on first use and rebuilt when session data is loaded, so GetSupportedCurveTypes
            // follows the curves of the current session.
            allSupportedResponseCurves = new Lazy<SupportedResponseCurves>(() => this.responseManager.Value.GetSupportedResponseCurves(fittingSupport.Value.SessionId));

            // Every subscription runs on the background thread by default; only
            // PreferenceChangedEvent is delivered on the user interface thread.
            this.Subscribe<ProgramManagerStateChangedEvent>(this.OnProgramManagerStateChanged);
            this.Subscribe<ShowFeedbackLimitEvent>(OnShowFeedbackLimitRequest);
            this.Subscribe<PreferenceChangedEvent>(this.OnPreferenceChanged, EventThread.UserInterface);
            this.Subscribe<RestoreDefaultGraphSelectionEvent>(this.OnRestoreDefaultGraphSelection);
            this.Subscribe<TrimmerChangedEvent>(OnTrimmerChanged);
            this.Subscribe<SessionDataLoadedEvent>(OnSessionDataLoaded);
            this.Subscribe<SelectionChangedEvent>(this.OnSelectionChanged);
            this.Subscribe<InstrumentSettingsRequerySuggestedEvent>(this.OnInstrumentSettingsRequerySuggested);
            this.Subscribe<MicrophoneMutedStateChangedEvent>(this.OnMicrophoneMutedStateChanged);
            this.Subscribe<FeedbackMeasurementFinishedEvent>(this.OnFeedbackMeasurementFinished);
            this.Subscribe<ReprescriptionCompletedEvent>(OnReprescriptionCompletedEvent);

            // The conditions are registered once; they read the cached flags and the
            // selected-options cache when they are evaluated, not at registration.
            RegisterConfigurationIndependentConditions();
        }

        // Picks the scope of the response curve query. Without instrument dependence it asks for
        // the whole session; with instruments but no program it asks for the first available side;
        // otherwise it asks per program. The only caller passes AvailableSides.Any() as
        // dependOnInstrument, so First() below sees at least one side.
        private SupportedResponseCurves GetSupportedCurves(ProgramSlot activeProgram, bool dependOnInstrument)
        {
            //if this should be instrument independant
            if (!dependOnInstrument)
            {
                return responseManager.Value.GetSupportedResponseCurves(fittingSupport.Value.SessionId);
            }

            //if should be instrument dependant but program independant
            if (activeProgram == ProgramSlot.None)
            {
                return responseManager.Value.GetSupportedResponseCurves(fittingSupport.Value.SessionId, selectionSupport.Value.AvailableSides.First());
            }

            //all program dependant
            return GetSupportedProgramDependentResponseCurves(activeProgram);
        }

        // Walks every side that has programs; for each side whose active program is not a shadow
        // program it queries that side's curves, so the last such side decides the result. If
        // every side's program is a shadow program, the result keeps its empty Responses. A side
        // whose index is out of range is logged and still queried, since isShadowProgram stays
        // false. Telecoil is ORed across sides: one coil program on any side switches on the
        // filtering below.
        internal SupportedResponseCurves GetSupportedProgramDependentResponseCurves(ProgramSlot activeProgram)
        {
            var supportedProgramDependantCurves = new SupportedResponseCurves { Responses = Array.Empty<ResponseTypeNode>() };
            // A negative index or one past the side's program list fails the range check below;
            // either case only logs at debug level.
            var activeProgramIndex = ProgramManagerHelper.ToProgramIndex(activeProgram);

            var configuration = programManager.Value.GetCurrentConfiguration(fittingSupport.Value.SessionId);
            var isTelecoilProgram = false;
            foreach (var side in configuration.StrictSides().Where(s => configuration.Value(s).Programs.Length > 0))
            {
                var isShadowProgram = false;
                var instrumentPrograms = configuration.Value(side);

                if (activeProgramIndex >= 0 && activeProgramIndex < instrumentPrograms.Programs.Length)
                {
                    isTelecoilProgram |= programInfoProvider.Value.IsCoilProgram(instrumentPrograms.Programs[activeProgramIndex].ProgramValue);
                    isShadowProgram = instrumentPrograms.Programs[activeProgramIndex].ProgramValue.IsShadow;
                }
                else
                {
                    logging.Debug($"Invalid activeProgramIndex: {activeProgramIndex}");
                }

                if (!isShadowProgram)
                {
                    supportedProgramDependantCurves = responseManager.Value.GetSupportedResponseCurves(fittingSupport.Value.SessionId, side, activeProgram);
                }
            }

            //fetch t-coil supported graphs
            if (!isTelecoilProgram)
            {
                // Without a coil program on any side the curves are returned unfiltered.
                return supportedProgramDependantCurves;
            }

            //must not override the `supportedProgramDependantCurves` reference,as it is shared with other graph-variations
            foreach (var response in supportedProgramDependantCurves.Responses)
            {
                // Keeps per response node only the response types listed in
                // TelecoilProgramSupportedTypes; the nodes themselves are changed in place.
                var telecoilCompatibleResponseTypes = response.Values.Where(response => TelecoilProgramSupportedTypes.Contains(response)).ToArray();
                response.Values = telecoilCompatibleResponseTypes;
            }

            // Nodes left with no response type after filtering are dropped, so a response the coil
            // program cannot show disappears from the offered curve types.
            supportedProgramDependantCurves.Responses = supportedProgramDependantCurves.Responses.Where(response => response.Values.Length > 0).ToArray();
            return supportedProgramDependantCurves;
        }

        // Builds, caches and returns the option groups a configuration offers for a program. The
        // result starts with the curve type group, when more than one curve type remains, and
        // continues with all option groups of the stored curve type, each filtered against the
        // response manager data. Results are cached per configuration id and normalized program
        // slot, including empty results.
        public GraphSelectorOptionGroup[] GetPossibleOptions(string configurationId, ProgramSlot programSlot)
        {
            List<string> blAvailableCurveTypes;
            string selectedCurveTypeId;
            // Program-dependent configurations resolve None and Active to the session's active
            // program, so the cache key names a concrete slot; other configurations always use
            // None and share one entry for all programs.
            if (DoesConfigurationDependOnProgram(configurationId))
            {
                if (programSlot == ProgramSlot.None || programSlot == ProgramSlot.Active)
                {
                    programSlot = programManager.Value.GetActiveProgram(fittingSupport.Value.SessionId);
                }
            }
            else
            {
                programSlot = ProgramSlot.None;
            }
            var selectorOptionsKey = new SelectorOptionsKey(configurationId, programSlot);
            if (!graphSelectorOptionGroups.ContainsKey(selectorOptionsKey))
            {
                // The second argument is false when no side is available, which makes
                // GetSupportedCurves ask for the whole session.
                var blAvailableOptions = GetSupportedCurves(programSlot, selectionSupport.Value.AvailableSides.Any());
                var includedOptionGroups = new List<GraphSelectorOptionGroup>();
                // GetGraphSelectorLayout returns a clone, so the RemoveAll calls below trim only
                // this copy and never the cached layout.
                var layout = GetGraphSelectorLayout(configurationId);
                // A missing layout or no reported responses caches an empty group array for this
                // key, so the lookup is not repeated until the cache is cleared.
                if (layout == null || blAvailableOptions?.Responses == null || !blAvailableOptions.Responses.Any())
                {
                    graphSelectorOptionGroups[selectorOptionsKey] = includedOptionGroups.ToArray();
                    return graphSelectorOptionGroups[selectorOptionsKey];
                }

                var groupOfCurveTypes = GetCurveTypes(configurationId, layout);
                blAvailableCurveTypes = FindBusinessLogicAvailableCurveTypes(configurationId, blAvailableOptions).ToList();
                // A curve type stays if the response manager reports it for the layout's context
                // or if it is one of nonHiResponseGraphTypes; for example a layout with
                // InsertionGain, CouplerGain and ClfsGraph where only InsertionGain is reported
                // keeps InsertionGain and ClfsGraph.
                groupOfCurveTypes.Options.RemoveAll(option => !blAvailableCurveTypes.Contains(option.Id) && nonHiResponseGraphTypes.All(c => option.Id != c.ToString()));
                // With only one curve type left there is nothing to choose, so the group is not
                // offered, but that curve type is still used below.
                if (groupOfCurveTypes.Options.Count > 1)
                {
                    includedOptionGroups.Add(groupOfCurveTypes);
                }

                // For this single-selection group FindSelectedIds returns the stored curve type if
                // it is still offered and otherwise the first remaining option, so Single()
                // receives one id whenever at least one curve type survived the filter.
                selectedCurveTypeId = GetOption(
                    configurationId,
                    graphSelectorLayouts[configurationId].PersistenceId,
                    groupOfCurveTypes).Single();

                var selectedCurveTypeAllOptionGroups = layout.CurveTypes.Single(curveType => curveType.Id == selectedCurveTypeId).OptionGroups;

                // At most one group per curve type may have an id containing "InputSignals"; its
                // options are narrowed to the signal types derived from the stimulus types of
                // responses matching the selected curve type.
                var inputSignalsGroup = selectedCurveTypeAllOptionGroups.SingleOrDefault(optionGroup => optionGroup.Id.Contains("InputSignals"));
                if (inputSignalsGroup != null)
                {
                    var blAvailableInputSignals = FindBusinessLogicAvailableInputSignals(blAvailableOptions, selectedCurveTypeId);
                    inputSignalsGroup.Options.RemoveAll(option => !blAvailableInputSignals.Contains(option.Id));
                }

                // The group whose id contains "Frequencies" keeps only options whose numeric id
                // lies within the inclusive range from FindBusinessLogicAvailableFrequenciesRange.
                var frequenciesGroup = selectedCurveTypeAllOptionGroups.SingleOrDefault(optionGroup => optionGroup.Id.Contains("Frequencies"));
                if (frequenciesGroup != null)
                {
                    var blAvailableFrequenciesRange = FindBusinessLogicAvailableFrequenciesRange(blAvailableOptions, selectedCurveTypeId);
                    frequenciesGroup.Options.RemoveAll(
                        option =>
                        {
                            // Option ids are parsed with the invariant culture; with a range of
                            // (500, 4000), option "250" is removed while "500", "1000" and "4000"
                            // stay.
                            var frequency = double.Parse(option.Id, CultureInfo.InvariantCulture);
                            return frequency < blAvailableFrequenciesRange.Item1 || frequency > blAvailableFrequenciesRange.Item2;
                        });
                }

                // The groups follow the curve type group in layout order; no group other than the
                // input signal and frequency groups is filtered here.
                includedOptionGroups.AddRange(selectedCurveTypeAllOptionGroups);
                graphSelectorOptionGroups[selectorOptionsKey] = includedOptionGroups.ToArray();
            }

            return graphSelectorOptionGroups[selectorOptionsKey];
        }

        // Returns the selected option ids per group id for a configuration, reading the active
        // program's possible groups and resolving each stored value against the options they
        // offer. The result is cached until a selection or cache-clearing event occurs; toggle
        // groups contribute null for off and an empty array for on.
        public IDictionary<string, string[]> GetSelectedOptions(string configurationId)
        {
            if (selectedOptionsCache.TryGetValue(configurationId, out var cache))
            {
                return cache;
            }

            var selectedOptions = new Dictionary<string, string[]>();

            var groups = GetPossibleOptions(configurationId, ProgramSlot.Active);

            // GetPossibleOptions loads the layout only on a cache miss, so this makes sure the
            // layout entry exists before its persistence id is read.
            if (!graphSelectorLayouts.ContainsKey(configurationId))
            {
                GetGraphSelectorLayout(configurationId);
            }
            var persistenceId = graphSelectorLayouts[configurationId].PersistenceId;
            foreach (var group in groups)
            {
                selectedOptions[group.Id] = GetOption(configurationId, persistenceId, group);
            }

            selectedOptionsCache[configurationId] = selectedOptions;

            return selectedOptions;
        }

        // Turns the current selection into a GraphConfiguration. Only groups whose
        // "{configurationId}.{groupId}" command exists and reports itself available are used, so a
        // group hidden by its dependency does not affect the result. Coupler type, incidence angle
        // and broadband resolution come straight from storage for every configuration.
        public GraphConfiguration GetSelectedConfiguration(string configurationId)
        {
            var allSelectedOptions = GetSelectedOptions(configurationId);

            var selectedOptions = new Dictionary<string, string[]>();
            allSelectedOptions.ForEach(
                selectedOption =>
                {
                    var command = commandCatalog.Value.GetCommand($"{configurationId}.{selectedOption.Key}");
                    if (command != null && command.IsAvailable())
                    {
                        selectedOptions.Add(selectedOption.Key, selectedOption.Value);
                    }
                });

            var configuration = new GraphConfiguration
            {
                CouplerType = graphConfigurationStorage.GetCouplerType(),
                IncidenceAngle = graphConfigurationStorage.GetIncidenceAngle(),
                BroadbandResolution = graphConfigurationStorage.GetBroadbandResolution()
            };
            // Each group id sets one property; several group ids map onto the same property, and
            // ids not listed are ignored.
            foreach (var optionGroupKey in selectedOptions.Keys)
            {
                switch (optionGroupKey)
                {
                    case CurveTypeGroupId:
                        // Single() relies on the curve type group being single-selection; an
                        // unknown name becomes the default GraphType through ToEnum.
                        configuration.GraphType = ToEnum<GraphType>(selectedOptions[optionGroupKey].Single());
                        break;
                    case "InputSignals.Technical.Full":
                    case "InputSignals.Technical.Restricted":
                    case "InputSignals.Audiological.Full":
                    case "InputSignals.Audiological.Restricted":
                        configuration.SignalType = ToEnum<SignalType>(selectedOptions[optionGroupKey].Single());
                        break;
                    case "SpeechmappingAvailableCurves":
                        // Select is deferred, so these enumerables convert the stored ids only
                        // when the consumer enumerates them.
                        configuration.SpeechmappingCurves = selectedOptions[optionGroupKey].Select(ToEnum<SpeechmappingCurveTypeId>);
                        break;
                    case "InputLevels.SPLogram.SSound":
                    case "InputLevels.FLogram.SHSound":
                    case "InputLevels.SPLogram.NormalSpeech":
                    case "InputLevels.SPLogram.TrafficNoise":
                    case "InputLevels.FLogram.LoudSpeech":
                    case "InputLevels.SPLogram.SHSound":
                    case "InputLevels":
                    case "InputLevels.SPLogram.LoudSpeech":
                    case "InputLevels.SPLogram.OwnVoice":
                    case "InputLevels.FLogram.NormalSpeech":
                    case "InputLevels.FLogram.TrafficNoise":
                    case "InputLevels.FLogram.SSound":
                        configuration.InputLevels = selectedOptions[optionGroupKey].Select(
                            optionId => double.Parse(optionId, CultureInfo.InvariantCulture));
                        break;
                    case "TargetCurve.InsertionGain":
                    case "TargetCurve.SPLogram":
                    case "TargetCurve.HeadGain":
                    case "TargetCurve.InSituOutput":
                    case "TargetCurve.CouplerGain":
                    case "TargetCurve.SkullOutput":
                    case "TargetCurve.FLogram":
                    case "TargetCurve.HeadOutput":
                    case "TargetCurve.SkullGain":
                        // Toggle groups carry their state as null versus an empty array, so the
                        // property is true exactly when GetOption found the group enabled and
                        // switched on.
                        configuration.ShowTarget = selectedOptions[optionGroupKey] != null;
                        break;
                    case "FeedbackCurve":
                        configuration.ShowFeedback = selectedOptions[optionGroupKey] != null;
                        break;
                    case "PreviousFeedbackCurve":
                        configuration.ShowPreviousFeedback = selectedOptions[optionGroupKey] != null;
                        break;
                    case "AudiologicalCurves.SPLogram":
                    case "AudiologicalCurves.SPLogram.SSHSound":
                    case "AudiologicalCurves.Audiological":
                    case "AudiologicalCurves.SPLogram.NormalSpeech":
                    case "AudiologicalCurves.FLogram":
                        configuration.AudiologicalCurves = selectedOptions[optionGroupKey].Select(ToEnum<AudiologicalCurve>);
                        break;
                    case "InputFrequencies":
                        configuration.Frequencies = selectedOptions[optionGroupKey].Select(
                            optionId => double.Parse(optionId, CultureInfo.InvariantCulture));
                        break;
                }
            }

            // Curve types come from the session-wide response curves, independent of side and
            // program.
            configuration.SupportedCurveTypes = GetSupportedCurveTypes(configuration.GraphType);
            // A null preference means no graph type is excluded, so the highlight curve is added.
            if (NotSelectableFrequencyRangeGraphs == null || !NotSelectableFrequencyRangeGraphs.Contains(configuration.GraphType))
            {
                configuration.HighlightableCurves.Add(UiCurveType.Highlight);
            }

            return configuration;
        }

        // Maps the graph type to its response type using the Zwislocki coupler, keeps the response
        // nodes that contain it and returns the distinct curve types listed under them.
        public IEnumerable<CurveType> GetSupportedCurveTypes(GraphType graphType)
        {
            return allSupportedResponseCurves.Value.Responses
                .Where(
                    response => response.Values.ToList().Contains(
                        GraphTypeConverter.ToResponseType(graphType, CouplerType.Zwislocki)))
                .SelectMany(responseNode => responseNode.CurveTypes)
                .SelectMany(curveTypeNode => curveTypeNode.Values)
                .Distinct();
        }

        // Only the Standard, Acoustics and FrequencyLowering configurations follow the active
        // program; the listed ones and any other id are program independent.
        private static bool DoesConfigurationDependOnProgram(string configurationId)
        {
            switch (configurationId)
            {
                case "Standard":
                case "Acoustics":
                case "FrequencyLowering":
                    return true;
                case "Feedback":
                case "Tinnitus":
                case "TechnicalMeasurements":
                case "AutoFit":
                    return false;
                default:
                    return false;
            }
        }

        // Thin wrapper so each handler subscribes with one line; the thread option defaults to the
        // background thread.
        private void Subscribe<TEventType>(
            Action<TEventType> eventData,
            EventThread threadOption = EventThread.BackgroundThread)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            eventAggregator.Value.Subscribe(eventData, threadOption);
        }

        // On the first call for an id it loads the layout, caches it (null too) and registers the
        // curve type group command, one command per curve type, per option and per option group.
        // The addedCommands list lives only for this registration, so duplicates are skipped
        // within one layout. After graphSelectorLayouts is cleared, the next call loads and
        // registers again.
        private GraphSelectorLayout GetGraphSelectorLayout(string configurationId)
        {
            if (!graphSelectorLayouts.ContainsKey(configurationId))
            {
                var layout = LoadGraphSelectorLayoutConfiguration(configurationId);
                graphSelectorLayouts[configurationId] = layout;
                if (layout == null)
                {
                    return null;
                }

                var addedCommands = new List<string>();
                var groupsToAdd = new Dictionary<string, IList<Tuple<string, GraphSelectorOptionGroup>>>();

                // The curve type group command has an empty execute action and is always
                // executable and available; the per-curve-type commands do the actual switching.
                RegisterCommand(
                    addedCommands,
                    configurationId + ".CurveType",
                    param =>
                    {
                    },
                    param => true,
                    param => true);

                RegisterCommandsForCurveTypes(configurationId, layout.CurveTypes, addedCommands, groupsToAdd);

                RegisterCommandsForOptionGroups(configurationId, groupsToAdd, addedCommands);
            }

            // Callers receive an XML-serialized clone, so they may remove options or change groups
            // without touching the cached layout or the command keys stored in it.
            return Serialization.CloneUsingSerialization(
                graphSelectorLayouts[configurationId],
                new SerializationOptions { UseXmlSerializer = true });
        }

        // Loads the "GraphSelectorLayout.{configurationId}" document from the "CommonUI"
        // configuration and applies the AutoFit input level trimming.
        private GraphSelectorLayout LoadGraphSelectorLayoutConfiguration(string configurationId)
        {
            var layout = configurationManagerSupport.Value.LoadConfigurationDocument<GraphSelectorLayout>(
                $"GraphSelectorLayout.{configurationId}",
                "CommonUI");

            // A layout with BasedOn is replaced by its base layout, loaded recursively, with only
            // the Id taken from the requested configuration; the base is post-processed under its
            // own Id before the rename.
            if (layout != null && !string.IsNullOrWhiteSpace(layout.BasedOn))
            {
                var baseLayout = LoadGraphSelectorLayoutConfiguration(layout.BasedOn);
                baseLayout.Id = configurationId;
                return baseLayout;
            }

            PostProcessAutoFitLayoutAccordingToPreferences(layout);

            return layout;
        }

        // Assigns command keys to each curve type and its option groups in the cached layout and
        // registers a command that stores the curve type. Option groups are collected by command
        // key across curve types, so a group id shared by several curve types ends up as one list
        // of (curve type id, group) pairs for RegisterCommandsForOptionGroups.
        private void RegisterCommandsForCurveTypes(
            string configurationId,
            IEnumerable<GraphSelectorCurveType> curveTypes,
            ICollection<string> addedCommands,
            IDictionary<string, IList<Tuple<string, GraphSelectorOptionGroup>>> groupsToAdd)
        {
            var persistenceId = graphSelectorLayouts[configurationId].PersistenceId;

            foreach (var curveType in curveTypes)
            {
                var curveTypeId = curveType.Id;
                curveType.CommandKey = $"{configurationId}.CurveType.{curveTypeId}";
                this.RegisterCommand(
                    addedCommands,
                    curveType.CommandKey,
                    param =>
                        {
                            // Executing the curve type command writes the curve type through
                            // SetOption, which clears the option group cache and raises both graph
                            // events when the value actually changes.
                            SetOption(configurationId, persistenceId, CurveTypeGroupId, curveTypeId);
                        },
                    param => true,
                    param => true);

                foreach (var optionGroup in curveType.OptionGroups)
                {
                    optionGroup.CommandKey = $"{configurationId}.{optionGroup.Id}";
                    if (!groupsToAdd.ContainsKey(optionGroup.CommandKey))
                    {
                        groupsToAdd[optionGroup.CommandKey] = new List<Tuple<string, GraphSelectorOptionGroup>>();
                    }

                    groupsToAdd[optionGroup.CommandKey].Add(new Tuple<string, GraphSelectorOptionGroup>(curveTypeId, optionGroup));
                    // Options of a group shared by several curve types are registered through the
                    // first curve type's group only, because RegisterCommand skips ids already
                    // added.
                    this.RegisterCommandsForOptions(configurationId, addedCommands, optionGroup);
                }
            }
        }

        // Registers "{configurationId}.{groupId}.{optionId}" for each option; executing it stores
        // that option through SetOption and is always executable and available.
        private void RegisterCommandsForOptions(
            string configurationId,
            ICollection<string> addedCommands,
            GraphSelectorOptionGroup optionGroup)
        {
            var persistenceId = graphSelectorLayouts[configurationId].PersistenceId;
            foreach (var option in optionGroup.Options)
            {
                var optionId = option.Id;
                option.CommandKey = $"{configurationId}.{optionGroup.Id}.{optionId}";

                this.RegisterCommand(
                    addedCommands,
                    option.CommandKey,
                    param =>
                    {
                        // The group's selection mode decides at execution time whether the option
                        // is toggled within a list or replaces the current value.
                        var hasMultipleSelection = optionGroup.SelectionMode == SelectionMode.Multiple;
                        SetOption(configurationId, persistenceId, optionGroup.Id, optionId, hasMultipleSelection);
                    },
                    param => true,
                    param => true);
            }
        }

        // Registers one command per option group key. The first collected pair supplies the
        // selection mode, condition id and dependency; the IsEnabled flags of all pairs decide for
        // which curve types the group command can execute.
        private void RegisterCommandsForOptionGroups(
            string configurationId,
            IDictionary<string, IList<Tuple<string, GraphSelectorOptionGroup>>> groupsToAdd,
            ICollection<string> addedCommands)
        {
            var persistenceId = graphSelectorLayouts[configurationId].PersistenceId;
            foreach (var key in groupsToAdd.Keys)
            {
                // Curve type ids for which this group is enabled; a group enabled for
                // InsertionGain but not for CouplerGain cannot execute while CouplerGain is
                // selected.
                var enabledOptions = groupsToAdd[key]
                    .Where(pair => pair.Item2.IsEnabled)
                    .Select(pair => pair.Item1)
                    .ToList();

                var optionGroup = groupsToAdd[key].First();
                bool isToggle = optionGroup.Item2.SelectionMode == SelectionMode.Toggle;
                var conditionId = optionGroup.Item2.CommandConditionId;

                // Only toggle groups act on execution: SetOption without an option id flips the
                // stored flag. Other groups are changed through their option commands.
                Action<object> executeAction = param => { };
                if (isToggle)
                {
                    executeAction = param =>
                    {
                        SetOption(configurationId, persistenceId, optionGroup.Item2.Id);
                    };
                }

                // Executable when no curve type is selected (the group was left out because only
                // one curve type remained) or the selected one enables this group; then a
                // configured condition must also hold, and an unknown condition id counts as true.
                Func<object, bool> canExecuteFunction = param =>
                {
                    var selected = GetSelectedOptions(configurationId);
                    var enableAccordingToCurveType = !selected.ContainsKey(CurveTypeGroupId) || enabledOptions.Contains(
                        selected[CurveTypeGroupId].Single());
                    if (enableAccordingToCurveType)
                    {
                        if (!string.IsNullOrEmpty(conditionId))
                        {
                            var condition = conditionCatalog.Value.GetCondition(conditionId);
                            return condition == null || condition(null);
                        }
                    }

                    return enableAccordingToCurveType;
                };

                // Without a dependency the group is always available.
                Func<object, bool> availableFunction = param => true;

                var dependency = optionGroup.Item2.Dependency;
                if (dependency != null)
                {
                    // Dependency values are split on commas and semicolons and trimmed, so "A,
                    // B;C" yields A, B and C; the group is available while the dependency group's
                    // selected id is one of them, or when that group has no selection entry.
                    var dependencyOptionsValues = dependency.Values.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(optionValue => optionValue.Trim());
                    availableFunction = param =>
                    {
                        var selected = GetSelectedOptions(configurationId);
                        if (selected.ContainsKey(dependency.OptionsId))
                        {
                            var selectedValue = selected[dependency.OptionsId].Single();
                            return dependencyOptionsValues.Contains(selectedValue);
                        }

                        return true;
                    };
                }

                RegisterCommand(
                    addedCommands,
                    key,
                    executeAction,
                    canExecuteFunction,
                    availableFunction);
            }
        }

        // Registers a command only once per id within the current registration list, and records
        // the id so later curve types reuse it.
        private void RegisterCommand(
            ICollection<string> addedCommands,
            string commandId,
            Action<object> executeAction,
            Func<object, bool> canExecuteFunction,
            Func<object, bool> isAvailableFunction)
        {
            if (!addedCommands.Contains(commandId))
            {
                commandCatalog.Value.RegisterCommand(new PhoenixCommand(executeAction, canExecuteFunction, isAvailableFunction)
                {
                    Id = commandId
                });
                addedCommands.Add(commandId);
            }
        }

        // Builds the curve type group that is not part of the layout document: one
        // single-selection option per layout curve type, reusing the command keys assigned in
        // RegisterCommandsForCurveTypes.
        private GraphSelectorOptionGroup GetCurveTypes(
            string configurationId,
            GraphSelectorLayout layout)
        {
            var curveTypes = new GraphSelectorOptionGroup
            {
                CommandKey = $"{configurationId}.CurveType",
                Id = CurveTypeGroupId,
                SelectionMode = SelectionMode.Single
            };
            if (layout != null)
            {
                foreach (var curveType in layout.CurveTypes)
                {
                    curveTypes.Options.Add(
                         new GraphSelectorOption
                         {
                             Id = curveType.Id,
                             CommandKey = curveType.CommandKey,
                             DescriptionKey = GetCurveTypeTextKey(curveType.Id, curveType.DescriptionKey),
                             LabelKey = GetCurveTypeTextKey(curveType.Id, curveType.LabelKey),
                             GraphicKey = curveType.GraphicKey
                         });
                }
            }

            return curveTypes;
        }

        // Curve type ids containing "Coupler" get the current coupler type appended to their text
        // keys, so "Label" becomes "Label.Zwislocki" while the Zwislocki coupler is set.
        private string GetCurveTypeTextKey(string curveTypeId, string originalTextKey)
        {
            if (curveTypeId.Contains("Coupler"))
            {
                return originalTextKey + "." + graphConfigurationStorage.GetCouplerType().ToString();
            }

            return originalTextKey;
        }

        // Keeps the responses whose contexts include the layout's SupportedCurveTypesContext and
        // converts their response types to graph type names. Distinct runs on response types, so
        // names can repeat after conversion; the caller uses the result only for Contains.
        private IEnumerable<string> FindBusinessLogicAvailableCurveTypes(
            string configurationId,
            SupportedResponseCurves blAvailableOptions)
        {
            var supportedCurveTypesContext = graphSelectorLayouts[configurationId].SupportedCurveTypesContext;

            return blAvailableOptions.Responses.Where(
                response => response.ResponseTypeContexts.Any(
                    cn => cn.Values.Any(context => context.ToString() == supportedCurveTypesContext)))
                .SelectMany(response => response.Values)
                .Distinct()
                .Select(responseType => GraphTypeConverter.ToGraphType(responseType).ToString());
        }

        // Collects the stimulus types of every response that maps to the selected curve type and
        // converts them to distinct signal type names.
        private static IEnumerable<string> FindBusinessLogicAvailableInputSignals(
                SupportedResponseCurves blAvailableOptions,
                string selectedCurveTypeId)
        {
            return blAvailableOptions.Responses.Where(
                response => response.Values.Select(
                                    responseType => GraphTypeConverter.ToGraphType(responseType).ToString())
                                .Contains(selectedCurveTypeId))
                .SelectMany(response => response.StimulusTypes.SelectMany(stimulusNode => stimulusNode.Values))
                .Distinct()
                .Select(stimulusType => SignalTypeConverter.ToSignalType(stimulusType).ToString());
        }

        // Returns the smallest and largest MinStimulus or MaxStimulus over all stimulus nodes of
        // responses matching the selected curve type; nodes (500, 4000) and (250, 6000) give (250,
        // 6000).
        private static Tuple<double, double> FindBusinessLogicAvailableFrequenciesRange(
            SupportedResponseCurves blAvailableOptions,
            string selectedCurveTypeId)
        {
            var frequencies = blAvailableOptions.Responses.Where(
                     response => response.Values.Select(
                                             responseType => GraphTypeConverter.ToGraphType(responseType).ToString())
                                        .Contains(selectedCurveTypeId))
                    .ToList()
                    .SelectMany(
                        response => from stimulusNode in response.StimulusTypes select stimulusNode)
                    .Select(
                        stimulusNode => new[] { stimulusNode.MinStimulus, stimulusNode.MaxStimulus })
                    .SelectMany(stimuli => from stimulus in stimuli select stimulus)
                    .Distinct()
                    .ToArray();

            return new Tuple<double, double>(frequencies.Min(), frequencies.Max());
        }

        // Reads the stored value for a group and restricts it to the ids the group offers. Value
        // groups go through FindSelectedIds; toggle groups return null when the group is disabled
        // or the flag is off and an empty array when shown; unknown group ids return null.
        private string[] GetOption(
            string configurationId,
            string persistenceId,
            GraphSelectorOptionGroup optionsGroup)
        {
            var groupId = optionsGroup.Id;
            switch (groupId)
            {
                case CurveTypeGroupId:
                    return FindSelectedIds(
                        optionsGroup,
                        graphConfigurationStorage.GetGraphType(
                            configurationId,
                            groupId,
                            persistenceId).ToString());
                case "InputSignals.Technical.Full":
                case "InputSignals.Technical.Restricted":
                case "InputSignals.Audiological.Full":
                case "InputSignals.Audiological.Restricted":
                    return FindSelectedIds(
                        optionsGroup,
                        graphConfigurationStorage.GetSignalType(groupId, persistenceId).ToString());
                case "InputLevels.SPLogram.NormalSpeech":
                case "InputLevels.SPLogram.TrafficNoise":
                case "InputLevels.FLogram.LoudSpeech":
                case "InputLevels":
                case "InputLevels.SPLogram.LoudSpeech":
                case "InputLevels.SPLogram.OwnVoice":
                case "InputLevels.FLogram.NormalSpeech":
                case "InputLevels.FLogram.TrafficNoise":
                    return FindSelectedIds(
                        optionsGroup,
                        ToStringArray(graphConfigurationStorage.GetInputLevels(groupId, persistenceId)));
                case "TargetCurve.InsertionGain":
                case "TargetCurve.SPLogram":
                case "TargetCurve.HeadGain":
                case "TargetCurve.InSituOutput":
                case "TargetCurve.CouplerGain":
                case "TargetCurve.SkullOutput":
                case "TargetCurve.FLogram":
                case "TargetCurve.HeadOutput":
                case "TargetCurve.SkullGain":
                    if (!optionsGroup.IsEnabled || !graphConfigurationStorage.GetShowTarget(groupId, persistenceId))
                    {
                        return null;
                    }

                    return Array.Empty<string>();
                case "FeedbackCurve":
                    // Feedback visibility falls back to whether a feedback measurement exists when
                    // nothing is stored.
                    if (!optionsGroup.IsEnabled || !ShouldShowFeedback(persistenceId, groupId))
                    {
                        return null;
                    }

                    return Array.Empty<string>();
                case "PreviousFeedbackCurve":
                    if (!optionsGroup.IsEnabled || !graphConfigurationStorage.GetShowPreviousFeedback(groupId, persistenceId))
                    {
                        return null;
                    }

                    return Array.Empty<string>();
                case "AudiologicalCurves.SPLogram":
                case "AudiologicalCurves.SPLogram.SSHSound":
                case "AudiologicalCurves.Audiological":
                case "AudiologicalCurves.SPLogram.NormalSpeech":
                case "AudiologicalCurves.FLogram":
                    return FindSelectedIds(
                        optionsGroup,
                        ToStringArray(graphConfigurationStorage.GetAudiologicalCurves(groupId, persistenceId)));
                case "InputFrequencies":
                    return FindSelectedIds(
                        optionsGroup,
                        graphConfigurationStorage.GetFrequency(groupId, persistenceId).ToString(CultureInfo.InvariantCulture));
                case "SpeechmappingAvailableCurves":
                    return FindSelectedIds(
                        optionsGroup,
                        ToStringArray(graphConfigurationStorage.GetSpeechmappingAvailableCurves(groupId, persistenceId)));
            }

            return null;
        }

        // A stored choice wins; until the user has toggled it, the curve is shown exactly when a
        // feedback measurement is present.
        private bool ShouldShowFeedback(string persistenceId, string groupId)
        {
            var storedShowFeedback = graphConfigurationStorage.GetShowFeedback(groupId, persistenceId);
            if (!storedShowFeedback.HasValue)
            {
                return HasFeedbackMeasurement;
            }

            return storedShowFeedback.Value;
        }

        // Intersects the stored ids with the offered ids, keeping stored order and dropping
        // duplicates. Groups that are not multi-selection fall back to the first offered option:
        // with options 50, 65, 80, stored [65, 90] gives [65], stored [90] gives [50] for single
        // selection and [] for multiple selection.
        private static string[] FindSelectedIds(GraphSelectorOptionGroup optionsGroup, params string[] storedSelection)
        {
            var availableOptions = optionsGroup.Options.Select(option => option.Id).ToList();
            var results = storedSelection.Intersect(availableOptions).ToList();
            if (optionsGroup.SelectionMode != SelectionMode.Multiple && results.Count == 0 && availableOptions.Count > 0)
            {
                results.Add(availableOptions.First());
            }

            return results.ToArray();
        }

        private static string[] ToStringArray<T>(IEnumerable<T> items)
        {
            // A null collection from storage becomes an empty array rather than null.
            return items?.Select(item => item.ToString()).ToArray() ?? Array.Empty<string>();
        }

        // Applies one user choice to storage: each group kind compares the new value with the
        // stored one and writes only on a change, except toggle groups, which always flip. A curve
        // type change also clears the option group cache and publishes
        // GraphConfigurationChangedEvent; any change clears the selected-options cache and
        // publishes GraphSelectionChangedEvent.
        private void SetOption(
            string configurationId,
            string persistenceId,
            string groupId,
            string optionId = null,
            bool hasMultipleSelection = false)
        {
            suppressPreferenceChangedNotification = true;
            var configurationChanged = false;
            switch (groupId)
            {
                case CurveTypeGroupId:
                    var selectedGraphType = ToEnum<GraphType>(optionId);
                    if (graphConfigurationStorage.GetGraphType(configurationId, groupId, persistenceId) == selectedGraphType)
                    {
                        break;
                    }

                    graphConfigurationStorage.SetGraphType(configurationId, groupId, persistenceId, selectedGraphType);
                    // The offered option groups depend on the selected curve type, so every cached
                    // group list is discarded.
                    graphSelectorOptionGroups.Clear();
                    this.PublishEvent(new GraphConfigurationChangedEvent());

                    configurationChanged = true;
                    break;
                case "InputSignals.Technical.Full":
                case "InputSignals.Technical.Restricted":
                case "InputSignals.Audiological.Full":
                case "InputSignals.Audiological.Restricted":
                    var selectedSignalType = ToEnum<SignalType>(optionId);
                    if (graphConfigurationStorage.GetSignalType(groupId, persistenceId) == selectedSignalType)
                    {
                        break;
                    }

                    graphConfigurationStorage.SetSignalType(groupId, persistenceId, selectedSignalType);
                    configurationChanged = true;
                    break;
                case "InputLevels.SPLogram.NormalSpeech":
                case "InputLevels.SPLogram.TrafficNoise":
                case "InputLevels.FLogram.LoudSpeech":
                case "InputLevels":
                case "InputLevels.SPLogram.LoudSpeech":
                case "InputLevels.SPLogram.OwnVoice":
                case "InputLevels.FLogram.NormalSpeech":
                case "InputLevels.FLogram.TrafficNoise":
                    var currentlySelectedLevels = graphConfigurationStorage.GetInputLevels(groupId, persistenceId);
                    // A null option id stands for level 0. In multi-selection, levels [50, 80]
                    // with 65 clicked become [50, 80, 65] and with 80 clicked become [50]; in
                    // single selection 65 gives [65].
                    var newLevels = ToggleValue(
                        currentlySelectedLevels,
                        optionId != null ? double.Parse(optionId, CultureInfo.InvariantCulture) : 0d,
                        hasMultipleSelection).ToArray();
                    // Set comparison: [50, 80] against [80, 50] counts as unchanged and nothing is
                    // written.
                    if (Equals(currentlySelectedLevels, newLevels))
                    {
                        break;
                    }

                    graphConfigurationStorage.SetInputLevels(groupId, persistenceId, newLevels);
                    configurationChanged = true;
                    break;
                case "TargetCurve.InsertionGain":
                case "TargetCurve.SPLogram":
                case "TargetCurve.HeadGain":
                case "TargetCurve.InSituOutput":
                case "TargetCurve.CouplerGain":
                case "TargetCurve.SkullOutput":
                case "TargetCurve.FLogram":
                case "TargetCurve.HeadOutput":
                case "TargetCurve.SkullGain":
                    // Negates the stored flag and writes it back, so each execution of the group
                    // command flips the target curve.
                    var currentlyShowTarget = !graphConfigurationStorage.GetShowTarget(groupId, persistenceId);
                    graphConfigurationStorage.SetShowTarget(groupId, persistenceId, currentlyShowTarget);
                    configurationChanged = true;
                    break;
                case "FeedbackCurve":
                    // Flips the effective visibility, including the measurement-based default, and
                    // stores it, so from then on the stored value overrides the measurement.
                    var currentlyShowFeedback = !this.ShouldShowFeedback(persistenceId, groupId);
                    graphConfigurationStorage.SetShowFeedback(groupId, persistenceId, currentlyShowFeedback);
                    configurationChanged = true;
                    break;
                case "PreviousFeedbackCurve":
                    var currentlyShowPrevFeedback = !graphConfigurationStorage.GetShowPreviousFeedback(groupId, persistenceId);
                    graphConfigurationStorage.SetShowPreviousFeedback(groupId, persistenceId, currentlyShowPrevFeedback);
                    configurationChanged = true;
                    break;
                case "AudiologicalCurves.SPLogram":
                case "AudiologicalCurves.SPLogram.SSHSound":
                case "AudiologicalCurves.Audiological":
                case "AudiologicalCurves.SPLogram.NormalSpeech":
                case "AudiologicalCurves.FLogram":
                    var currentlySelectedAudioCurves = graphConfigurationStorage.GetAudiologicalCurves(
                        groupId,
                        persistenceId);
                    var newAudioCurves = ToggleValue(
                        currentlySelectedAudioCurves,
                        ToEnum<AudiologicalCurve>(optionId),
                        hasMultipleSelection).ToArray();
                    if (Equals(currentlySelectedAudioCurves, newAudioCurves))
                    {
                        break;
                    }

                    graphConfigurationStorage.SetAudiologicalCurves(groupId, persistenceId, newAudioCurves);
                    configurationChanged = true;
                    break;
                case "InputFrequencies":
                    // A null, empty or unparsable option id is ignored, as is a value equal to the
                    // stored frequency; frequencies hold a single value and are not toggled.
                    if (!string.IsNullOrEmpty(optionId)
                        && double.TryParse(optionId, NumberStyles.Float, CultureInfo.InvariantCulture, out var newFrequency)
                        && Math.Abs(graphConfigurationStorage.GetFrequency(groupId, persistenceId) - newFrequency) > double.Epsilon)
                    {
                        graphConfigurationStorage.SetFrequency(groupId, persistenceId, newFrequency);
                        configurationChanged = true;
                    }
                    break;
                case "SpeechmappingAvailableCurves":
                    var currentlySelectedSpMCurves = graphConfigurationStorage.GetSpeechmappingAvailableCurves(
                        groupId,
                        persistenceId);
                    var newSpMCurves = ToggleValue(
                        currentlySelectedSpMCurves,
                        optionId != null ? ToEnum<SpeechmappingCurveTypeId>(optionId) : SpeechmappingCurveTypeId.Undefined,
                        hasMultipleSelection).ToArray();
                    if (!Equals(currentlySelectedSpMCurves, newSpMCurves))
                    {
                        graphConfigurationStorage.SetSpeechmappingAvailableCurves(groupId, persistenceId, newSpMCurves);
                        configurationChanged = true;
                    }
                    break;
            }

            // Only an actual change invalidates the selection cache and notifies listeners;
            // choosing the already selected value does neither.
            if (configurationChanged)
            {
                selectedOptionsCache.Clear();
                this.PublishEvent(new GraphSelectionChangedEvent());
            }

            suppressPreferenceChangedNotification = false;
        }

        // Case-insensitive parse of an enum name; an unknown name yields default(T), and a numeric
        // string also parses as Enum.TryParse accepts it.
        private static T ToEnum<T>(string enumValueName)
            where T : struct
        {
            return Enum.TryParse(enumValueName, true, out T returnValue) ? returnValue : default;
        }

        // Multi-selection removes the value if present and appends it otherwise, starting from an
        // empty list when nothing is stored; single selection returns just the value.
        private static IEnumerable<T> ToggleValue<T>(IEnumerable<T> currentlySelectedValues, T value, bool allowMultiselection)
            where T : struct
        {
            if (allowMultiselection)
            {
                var list = currentlySelectedValues != null ? new List<T>(currentlySelectedValues) : new List<T>();
                if (list.Contains(value))
                {
                    list.Remove(value);
                }
                else
                {
                    list.Add(value);
                }

                return list;
            }

            return new[] { value };
        }

        // Order- and duplicate-insensitive comparison: same reference or both null is equal, one
        // null is not, and otherwise each side must contain every element of the other, so [1, 1,
        // 2] equals [2, 1].
        private static bool Equals<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == second)
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            // The sequences are materialized so that each Except runs over lists, not over the
            // caller's lazy sequences.
            first = first.ToList();
            second = second.ToList();
            return !first.Except(second).Any() && !second.Except(first).Any();
        }

        private void PublishEvent<TEventType>(TEventType theEvent)
            where TEventType : PhoenixEvent<TEventType>, new()
        {
            eventAggregator.Value.Publish(theEvent);
        }

        // Outside SetOption, a change of the Graph coupler type or input levels clears the
        // selection and option group caches and publishes both events. A change of the REM loud or
        // soft input level also drops the cached layouts, whatever the suppress flag says, so they
        // are loaded again with the AutoFit level trimming and their commands registered again.
        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            if (!suppressPreferenceChangedNotification && e.Path.Category == "Graph")
            {
                if (e.Path.Element == "CouplerType"
                    || e.Path.Element == "InputLevels")
                {
                    selectedOptionsCache.Clear();
                    graphSelectorOptionGroups.Clear();
                    this.PublishEvent(new GraphConfigurationChangedEvent());
                    this.PublishEvent(new GraphSelectionChangedEvent());
                }
            }
            if (e.Path.Category == "MeasurementModules")
            {
                if (e.Path.Element == "RemLoudInputLevel" || e.Path.Element == "RemSoftInputLevel")
                {
                    graphSelectorLayouts.Clear();
                    selectedOptionsCache.Clear();
                    graphSelectorOptionGroups.Clear();
                    this.PublishEvent(new GraphConfigurationChangedEvent());
                    this.PublishEvent(new GraphSelectionChangedEvent());
                }
            }
        }

        // Clears both caches and publishes both events for a program state change in any session;
        // only a change in the first active session also invalidates the feedback condition.
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            selectedOptionsCache.Clear();
            graphSelectorOptionGroups.Clear();
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                InvalidateCanShowFeedback();
            }

            this.PublishEvent(new GraphConfigurationChangedEvent());
            this.PublishEvent(new GraphSelectionChangedEvent());
        }

        // Forces the feedback curve on in every layout loaded so far by storing true where the
        // value is unset or false. A GraphSelectionChangedEvent is published for each layout that
        // changed; layouts loaded later are untouched.
        private void OnShowFeedbackLimitRequest(ShowFeedbackLimitEvent e)
        {
            graphSelectorLayouts.ForEach(
                layout =>
                    {
                        // The persistence id of each cached layout decides which stored
                        // FeedbackCurve flag is switched on.
                        var persistenceId = layout.Value.PersistenceId;
                        var showFeedback = graphConfigurationStorage.GetShowFeedback("FeedbackCurve", persistenceId);
                        if (!showFeedback.HasValue || !showFeedback.Value)
                        {
                            graphConfigurationStorage.SetShowFeedback("FeedbackCurve", persistenceId, true);
                            selectedOptionsCache.Clear();
                            this.PublishEvent(new GraphSelectionChangedEvent());
                        }
                    });

        }

        // Resets the stored curve type and every distinct option group id of the layout named by
        // e.Context, then clears both caches and publishes both events. e.Context is also passed
        // to Reset as the persistence id.
        private void OnRestoreDefaultGraphSelection(RestoreDefaultGraphSelectionEvent e)
        {
            var layout = GetGraphSelectorLayout(e.Context);
            var groupIds = new List<string>
                               {
                                   CurveTypeGroupId
                               };
            foreach (var curveType in layout.CurveTypes)
            {
                foreach (var optionGroup in curveType.OptionGroups)
                {
                    if (!groupIds.Contains(optionGroup.Id))
                    {
                        groupIds.Add(optionGroup.Id);
                    }
                }
            }

            foreach (var groupId in groupIds)
            {
                Reset(groupId, e.Context);
            }

            // Both caches are cleared, so a reset curve type reaches the option groups at once.
            selectedOptionsCache.Clear();
            graphSelectorOptionGroups.Clear();
            this.PublishEvent(new GraphConfigurationChangedEvent());
            this.PublishEvent(new GraphSelectionChangedEvent());
        }

        // Restores the stored default of one group by its kind; group ids not listed here are left
        // unchanged.
        private void Reset(string groupId, string persistenceId)
        {
            switch (groupId)
            {
                case CurveTypeGroupId:
                    graphConfigurationStorage.ResetGraphType(groupId, persistenceId);
                    break;
                case "InputSignals.Technical.Full":
                case "InputSignals.Technical.Restricted":
                case "InputSignals.Audiological.Full":
                case "InputSignals.Audiological.Restricted":
                    graphConfigurationStorage.ResetSignalType(groupId, persistenceId);
                    break;
                case "InputLevels.SPLogram.NormalSpeech":
                case "InputLevels.SPLogram.TrafficNoise":
                case "InputLevels.FLogram.LoudSpeech":
                case "InputLevels":
                case "InputLevels.SPLogram.LoudSpeech":
                case "InputLevels.SPLogram.OwnVoice":
                case "InputLevels.FLogram.NormalSpeech":
                case "InputLevels.FLogram.TrafficNoise":
                    graphConfigurationStorage.ResetInputLevels(groupId, persistenceId);
                    break;
                case "TargetCurve.InsertionGain":
                case "TargetCurve.SPLogram":
                case "TargetCurve.HeadGain":
                case "TargetCurve.InSituOutput":
                case "TargetCurve.CouplerGain":
                case "TargetCurve.SkullOutput":
                case "TargetCurve.FLogram":
                case "TargetCurve.HeadOutput":
                case "TargetCurve.SkullGain":
                    graphConfigurationStorage.ResetShowTarget(groupId, persistenceId);
                    break;
                case "FeedbackCurve":
                    graphConfigurationStorage.ResetShowFeedback(groupId, persistenceId);
                    break;
                case "PreviousFeedbackCurve":
                    graphConfigurationStorage.ResetShowPreviousFeedback(groupId, persistenceId);
                    break;
                case "AudiologicalCurves.SPLogram":
                case "AudiologicalCurves.SPLogram.SSHSound":
                case "AudiologicalCurves.Audiological":
                case "AudiologicalCurves.SPLogram.NormalSpeech":
                case "AudiologicalCurves.FLogram":
                    graphConfigurationStorage.ResetAudiologicalCurves(groupId, persistenceId);
                    break;
                case "InputFrequencies":
                    graphConfigurationStorage.ResetFrequency(groupId, persistenceId);
                    break;
                case "SpeechmappingAvailableCurves":
                    graphConfigurationStorage.ResetSpeechmappingAvailableCurves(groupId, persistenceId);
                    break;
            }
        }

        // For the first active session only, each changed trimmer path invalidates just the cache
        // that depends on it: LimitSource the feedback measurement flag, LimitActionHi the
        // feedback visibility condition and Headroom the headroom flag.
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                foreach (var trimmerPath in e.TrimmerPath)
                {
                    var domainPart = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.DomainPart);
                    var privateDomainPart = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.PrivateDomainPart);
                    if (domainPart == "AntiFeedback" && privateDomainPart == "LimitSource")
                    {
                        hasFeedbackMeasurementCache = null;
                    }
                    else if (domainPart == "AntiFeedback" && privateDomainPart == "LimitActionHi")
                    {
                        InvalidateCanShowFeedback();
                    }
                    else if (domainPart == "Gain" && privateDomainPart == "Headroom")
                    {
                        isBeeEnhancedHearingInstrumentCache = null;
                    }
                }
            }
        }

        // A new session's data replaces the session-wide response curves and drops every cache and
        // flag, without publishing events.
        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                // A fresh Lazy defers the query until GetSupportedCurveTypes is next called.
                allSupportedResponseCurves = new Lazy<SupportedResponseCurves>(() => responseManager.Value.GetSupportedResponseCurves(fittingSupport.Value.SessionId));
                hasFeedbackMeasurementCache = null;
                isBeeEnhancedHearingInstrumentCache = null;
                selectedOptionsCache.Clear();
                graphSelectorOptionGroups.Clear();
                InvalidateCanShowFeedback();
            }
        }

        // A different side selection changes the sides used for curves and flags, so both caches
        // and the two flags are dropped; the feedback visibility condition is not invalidated
        // here.
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                hasFeedbackMeasurementCache = null;
                isBeeEnhancedHearingInstrumentCache = null;
                selectedOptionsCache.Clear();
                graphSelectorOptionGroups.Clear();
            }
        }

        // Only the flags and the feedback condition are invalidated; the cached option groups and
        // selections stay.
        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                hasFeedbackMeasurementCache = null;
                isBeeEnhancedHearingInstrumentCache = null;
                InvalidateCanShowFeedback();
            }
        }

        // The feedback condition depends on the microphone muted state, so it is recomputed on its
        // next evaluation.
        private void OnMicrophoneMutedStateChanged(MicrophoneMutedStateChangedEvent e)
        {
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                InvalidateCanShowFeedback();
            }
        }

        // Handles every session; after invalidating the feedback condition it publishes a refresh
        // suggestion so command states are queried again.
        private void OnReprescriptionCompletedEvent(ReprescriptionCompletedEvent e)
        {
            InvalidateCanShowFeedback();
            PublishEvent(new GraphSelectorCommandsRefreshSuggestedEvent());
        }

        // A new feedback measurement changes the measurement flag and possibly the default
        // feedback visibility, so the flags, the condition and the selection cache are reset.
        private void OnFeedbackMeasurementFinished(FeedbackMeasurementFinishedEvent e)
        {
            var firstSessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            if (e.FittingSessionId == firstSessionId)
            {
                hasFeedbackMeasurementCache = null;
                isBeeEnhancedHearingInstrumentCache = null;
                InvalidateCanShowFeedback();
                selectedOptionsCache.Clear();
            }
        }

        // Registers the conditions used by option group commands through their CommandConditionId;
        // they do not depend on a configuration id.
        private void RegisterConfigurationIndependentConditions()
        {
            conditionCatalog.Value.RegisterCondition(
                "CanShowFeedbackCurve",
                condition =>
                {
                    if (!canShowFeedback.HasValue)
                    {
                        // Shown when the instrument has no headroom trimmer, a measurement exists
                        // or every side's gain limit is off, and in all cases only while the
                        // microphone is not muted in the active program; with a headroom trimmer,
                        // no measurement and a gain limit on, the result is false.
                        canShowFeedback = (!IsBeeEnhancedHearingInstrument || HasFeedbackMeasurement || !IsGainLimitOff) &&
                                          !tinnitusSupport.Value.IsMicrophoneMuted(temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners),
                                                                                   ProgramSlot.Active);
                    }

                    return canShowFeedback.Value;
                });
            conditionCatalog.Value.RegisterCondition(
                "CanShowTargetCurveInFLogram",
                condition =>
                    {
                        // Reads only the cached Standard selection and does not build it; with
                        // nothing cached the target curve is allowed.
                        if (!selectedOptionsCache.TryGetValue("Standard", out var standardOptions))
                        {
                            return true;
                        }

                        var audiologicalSignalType = standardOptions.Single(
                            x => x.Key == "InputSignals.Audiological.Restricted").Value.Single();
                        // The target curve is blocked in the FLogram only while the restricted
                        // audiological input signal is TrafficNoise.
                        return audiologicalSignalType != "TrafficNoise";
                    });
        }

        // Uses the first available side, or the default side value when none is available, and
        // reports whether any Gain/Headroom trimmer path exists for the active program.
        private bool IsHeadroomTrimmerAvailable()
        {
            var side = selectionSupport.Value.AvailableSides.FirstOrDefault();

            var path = TrimmerPath.Create(SystemPart.Gain, side, ProgramSlot.Active, "Gain", "Headroom");
            return trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, path).Any();
        }

        // True when the AntiFeedbackLimitGainMode trimmer of every available side in the active
        // program has the value GainLimitOff.
        private bool IsGainLimitOff
        {
            get
            {
                var paths = selectionSupport.Value.AvailableSides.Select(
                    side => TrimmerPath.Create(
                        SystemPart.Gain,
                        side,
                        ProgramSlot.Active,
                        "AntiFeedback",
                        "AntiFeedbackLimitGainMode"));
                return trimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, paths.ToArray())
                    .All(t =>t.Value=="GainLimitOff");
            }
        }

        // For the AutoFit and AutoFitSpeechmapping layouts, trims the InputLevels group of the
        // Speechmapping, InsertionGain and InSituOutput curve types to one soft and one loud level
        // from the AutoFit preferences.
        private void PostProcessAutoFitLayoutAccordingToPreferences(GraphSelectorLayout layout)
        {
            if (layout == null)
            {
                return;
            }

            if (layout.Id == "AutoFitSpeechmapping" || layout.Id == "AutoFit")
            {
                foreach (var curveType in layout.CurveTypes.Where(
                    x => string.Equals(x.Id, "Speechmapping", StringComparison.Ordinal)
                         || string.Equals(x.Id, "InsertionGain", StringComparison.Ordinal)
                         || string.Equals(x.Id, "InSituOutput", StringComparison.Ordinal)).Select(y => y))
                {
                    foreach (var optionGroup in curveType.OptionGroups.Where(opt => opt.Id == "InputLevels"))
                    {
                        var removeOptions = new List<GraphSelectorOption>();
                        // A soft level of 55 removes option "50", any other removes "55"; a loud
                        // level of 75 removes "80", any other removes "75". With soft 50 and loud
                        // 80, options "55" and "75" are removed.
                        if (autoFitPreferenceManager.Value.GetSoftInputLevel().Equals(55))
                        {
                            var value = optionGroup.Options.SingleOrDefault(x => x.Id == "50");
                            removeOptions.Add(value);
                        }
                        else
                        {
                            var value = optionGroup.Options.SingleOrDefault(x => x.Id == "55");
                            removeOptions.Add(value);
                        }
                        if (autoFitPreferenceManager.Value.GetLoudInputLevel().Equals(75))
                        {
                            var value = optionGroup.Options.SingleOrDefault(x => x.Id == "80");
                            removeOptions.Add(value);
                        }
                        else
                        {
                            var value = optionGroup.Options.SingleOrDefault(x => x.Id == "75");
                            removeOptions.Add(value);
                        }
                        // A missing option id yields null from SingleOrDefault, and removing null
                        // leaves the list unchanged.
                        removeOptions.ForEach(opt => optionGroup.Options.Remove(opt));
                    }
                }
            }
        }

        // Forces the CanShowFeedbackCurve condition to recompute on its next evaluation.
        private void InvalidateCanShowFeedback()
        {
            canShowFeedback = null;
        }

        private readonly ILogging logging;
        // Value-equality key for the option group cache, combining configuration id and program
        // slot.
        private class SelectorOptionsKey
        {
            private readonly string configurationId;

            public SelectorOptionsKey(string configurationId, ProgramSlot activeProgram = ProgramSlot.None)
            {
                this.configurationId = configurationId;
                this.activeProgram = activeProgram;
            }

            public override bool Equals(object obj)
            {
                return this.Equals(obj as SelectorOptionsKey);
            }

            private bool Equals(SelectorOptionsKey key)
            {
                if (key == null)
                {
                    return false;
                }

                // Two keys match only when both the configuration id and the program slot are
                // equal.
                return this.configurationId == key.configurationId && this.activeProgram == key.activeProgram;
            }

            public override int GetHashCode()
            {
                // Adds the string hash (0 for a null id) to 17 times the slot hash, so equal keys
                // produce equal hashes as the dictionary requires.
                return (this.configurationId?.GetHashCode() ?? 0) + (17 * this.activeProgram.GetHashCode());
            }

            private readonly ProgramSlot activeProgram;
        }
    }
}
