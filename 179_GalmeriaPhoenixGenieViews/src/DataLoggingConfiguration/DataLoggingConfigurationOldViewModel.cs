/*
 * Builds, for both sides at once, the session picker, the per-session program commands and an
 * all-programs command for data logging, and keeps them in step with the data-logging manager's
 * current configuration. InitializeSessions rebuilds every per-side collection from the
 * configuration manager's sessions, UpdateSessionLabels fills in their date labels, and
 * SelectCurrentConfiguration marks the selected session and program. That order matters because
 * the later steps index into what InitializeSessions built. A selection event re-runs only the
 * marking step, while requery events rebuild everything. The commands send the user's choices to
 * the configuration manager rather than changing view state directly.
 */
namespace Galmeria.Phoenix.GenieViews.DataLoggingConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Application.ApplicationCore;
    using Application.BusinessTierFacade;
    using BusinessLogic;
    using BusinessLogic.MemoryDataManager;
    using Composition;
    using CommonUI;
    using CommonUI.Support;

    /// <summary>
    /// Not a singleton, so each registered view gets its own instance carrying its own mode flags.
    /// </summary>
    [Export(typeof(DataLoggingConfigurationOldViewModel), IsSingleton = false)]
    public class DataLoggingConfigurationOldViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Replaced on every InitializeSessions; the mapping's keys are session ids in
        /// invariant-culture form, the same strings used as the session commands' Id.
        /// </summary>
        private Sideable<HierarchicalUIData> _sessions;
        private Sideable<IUICommand> _allProgramsCommand;
        private Sideable<IDictionary<string, UICommandCollection>> _programsToSessionIdMapping;

        private readonly Lazy<IDataLoggingManager> _dataLoggingManager;
        private readonly Lazy<IDataLoggingConfigurationManager> _dataLoggingConfigurationManager;
        private readonly Lazy<IProgramInfoProvider> _programInfoProvider;
        private readonly Lazy<IDisplayDateTimeProvider> _displayDateTimeProvider;
        /// <summary>
        /// Session commands are added to _sessions in the same order as these sessions, and
        /// UpdateSessionLabels pairs the two by index.
        /// </summary>
        private Sideable<MemorySession[]> _allMemorySessions;

        [ImportingConstructor]
        public DataLoggingConfigurationOldViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<IDataLoggingConfigurationManager> dataLoggingConfigurationManager,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            _dataLoggingManager = dataLoggingManager;
            _dataLoggingConfigurationManager = dataLoggingConfigurationManager;
            _programInfoProvider = programInfoProvider;
            _displayDateTimeProvider = displayDateTimeProvider;
        }

        /// <summary>
        /// Set by the module's factory callback and read whenever selection is recomputed and by
        /// the all-programs command's callbacks.
        /// </summary>
        public bool ShowProgramSelection { get; set; }
        public bool ShowAllProgramsOption { get; set; }

        public HierarchicalUIData LeftSessions
        {
            get { return this._sessions.Left; }
        }

        public HierarchicalUIData RightSessions
        {
            get { return this._sessions.Right; }
        }

        public IUICommand LeftAllProgramsCommand
        {
            get { return this._allProgramsCommand.Left; }
        }

        public IUICommand RightAllProgramsCommand
        {
            get { return this._allProgramsCommand.Right; }
        }

        public UICommandCollection LeftPrograms
        {
            get { return this.GetBackingValue<UICommandCollection>(); }
            private set { this.SetBackingValue(value); }
        }

        public UICommandCollection RightPrograms
        {
            get { return this.GetBackingValue<UICommandCollection>(); }
            private set { this.SetBackingValue(value); }
        }

        public string LeftProgramName
        {
            get { return this.GetBackingValue<string>(); }
            private set { this.SetBackingValue(value); }
        }

        public string RightProgramName
        {
            get { return this.GetBackingValue<string>(); }
            private set { this.SetBackingValue(value); }
        }

        /// <summary>
        /// Computed, with no notification of its own, so code that replaces LeftPrograms raises it
        /// explicitly; an empty list gives false even when ShowProgramSelection is true.
        /// </summary>
        public bool ShowLeftPrograms
        {
            get => ShowProgramSelection && LeftPrograms != null && LeftPrograms.Any();
        }

        public bool ShowRightPrograms
        {
            get => ShowProgramSelection && RightPrograms != null && RightPrograms.Any();
        }

        public override void Initialize()
        {
            // Base initialization runs first, then the full rebuild.
            base.Initialize();
            InitializeSessionsAndCurrentConfiguration();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingConfigurationChanged);
            SubscribeToEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingConfigurationChanged);
            UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }

        /// <summary>
        /// Clears the manager's session data before rebuilding, then publishes
        /// DataLoggingRequerySuggestedEvent; this class also handles that event, so its own handler
        /// can rebuild again.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            _dataLoggingManager.Value.ClearSessionsData();
            InitializeSessionsAndCurrentConfiguration();
            DataLoggingRequerySuggestedEvent e = new DataLoggingRequerySuggestedEvent();
            PublishEvent(e);
        }

        [LanguageChangeAware]
        private void UpdateSessionLabels()
        {
            // The format takes start then end date; the dates come already formatted by the
            // provider, so only the placement uses invariant culture.
            var sessionLabelFormat = PhoenixStringExtension.GetString("String.DataLogging.MemorySession.Label.Format(StartDate.EndDate)");

            foreach (StrictSide side in _allMemorySessions.StrictSides())
            {
                for (var i = 0; i < _allMemorySessions.Value(side).Length; i++)
                {
                    var sessionStartDate = _displayDateTimeProvider.Value.ToShortDateString(_allMemorySessions.Value(side)[i].StartDate, false);
                    var sessionEndDate = _displayDateTimeProvider.Value.ToShortDateString(_allMemorySessions.Value(side)[i].EndDate, false);

                    // Index i pairs a memory session with the command InitializeSessions added at
                    // the same position, e.g. the second session's dates label Items[1].
                    _sessions.Value(side).Items[i].Label = string.Format(System.Globalization.CultureInfo.InvariantCulture, sessionLabelFormat, sessionStartDate, sessionEndDate);
                }
            }
        }

        private void SelectCurrentConfiguration()
        {
            var dataLoggingConfigurations = _dataLoggingManager.Value.GetConfiguration();

            var newPrograms = new Sideable<UICommandCollection>();
            foreach (StrictSide side in dataLoggingConfigurations.StrictSides())
            {
                var sideConfiguration = dataLoggingConfigurations.Value(side);
                var currentlySelectedSessionId = sideConfiguration.SessionId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var sideSessions = _sessions.Value(side);

                // Single throws if the configured session id matches no session command on this
                // side, or matches more than one.
                sideSessions.SelectedItem = sideSessions.Items.Single(session => session.Id == currentlySelectedSessionId);
                // True when program selection is hidden, or when the configuration selects all
                // programs and the option is shown. Usage views always get true; a plain view
                // (option off) gets false even with all programs configured, so it checks a single
                // program.
                var displayAllPrograms = ShowProgramSelection == false || (sideConfiguration.IsAllProgramsSelected && ShowAllProgramsOption);
                _allProgramsCommand.Value(side).IsChecked = displayAllPrograms;

                // Reuses the command list built for that session, so the same command instances
                // are re-marked on every call.
                newPrograms.Assign(side, _programsToSessionIdMapping.Value(side)[currentlySelectedSessionId]);
                for (var i = 0; i < newPrograms.Value(side).Count; i++)
                {
                    // Command i corresponds to the session's program at index i, matching
                    // construction order; it is checked only when not in all-programs mode and its
                    // slot equals the configured slot.
                    var programForCurrentSlot = _allMemorySessions.Value(side).Single(memorySession => memorySession.SessionId == sideConfiguration.SessionId).Programs[i];
                    newPrograms.Value(side)[i].IsChecked = displayAllPrograms == false && programForCurrentSlot.ProgramSlot == sideConfiguration.ProgramSlot;
                }
            }

            RightPrograms = newPrograms.Right;
            LeftPrograms = newPrograms.Left;
            // Raised by hand because both properties are computed from the lists just replaced.
            RaisePropertyChanged(nameof(ShowLeftPrograms));
            RaisePropertyChanged(nameof(ShowRightPrograms));
            UpdateProgramName();
        }

        [LanguageChangeAware]
        private void UpdateProgramName()
        {
            var newSideability = new Sideable<string>();
            var dataLoggingConfigurations = _dataLoggingManager.Value.GetConfiguration();

            foreach (StrictSide side in dataLoggingConfigurations.StrictSides())
            {
                var sideConfiguration = dataLoggingConfigurations.Value(side);
                // if this is allProgram view mode, then we do not show a program name
                var doNotSelectSingleProgram = ShowProgramSelection == false || (sideConfiguration.IsAllProgramsSelected && ShowAllProgramsOption);
                if (doNotSelectSingleProgram)
                {
                    newSideability.Assign(side, string.Empty);
                }
                else
                {
                    // Single throws if the configured session is missing; SingleOrDefault lets an
                    // unknown program slot through as null, and then no name is assigned for this
                    // side.
                    var currentlySelectedProgram = _allMemorySessions.Value(side).Single(session => session.SessionId == sideConfiguration.SessionId)
                                                                   .Programs.SingleOrDefault(memoryProgram => memoryProgram.ProgramSlot == sideConfiguration.ProgramSlot);

                    if (currentlySelectedProgram != null)
                    {
                        // Empty template or rationale names become null objects, so the provider
                        // is given no template or rationale instead of an empty one.
                        var programTemplate = string.IsNullOrEmpty(currentlySelectedProgram.ProgramTemplate) ? null : new ProgramTemplate { Name = currentlySelectedProgram.ProgramTemplate };
                        var rationale = string.IsNullOrEmpty(currentlySelectedProgram.RationaleName) ? null : new Rationale { Name = currentlySelectedProgram.RationaleName };
                        newSideability.Assign(side, _programInfoProvider.Value.GetProgramDisplayString(sideConfiguration.ProgramSlot, programTemplate, rationale, null));
                    }
                }
            }

            LeftProgramName = newSideability.Left;
            RightProgramName = newSideability.Right;
        }

        private void OnDataLoggingConfigurationChanged(DataLoggingSelectionChangedEvent args)
        {
            // Only re-marks the selection; the session and program commands are kept.
            SelectCurrentConfiguration();
        }

        private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent obj)
        {
            InitializeSessionsAndCurrentConfiguration();
        }

        private void InitializeSessionsAndCurrentConfiguration()
        {
            // Order is required: labels and selection both index into the collections
            // InitializeSessions creates.
            InitializeSessions();
            UpdateSessionLabels();
            SelectCurrentConfiguration();
        }

        private void InitializeSessions()
        {
            // Fresh containers each time, so commands from an earlier build are dropped rather
            // than merged.
            _allProgramsCommand = new Sideable<IUICommand>();
            _sessions = new Sideable<HierarchicalUIData> { Left = new HierarchicalUIData(), Right = new HierarchicalUIData() };
            _programsToSessionIdMapping = new Sideable<IDictionary<string, UICommandCollection>> { Left = new Dictionary<string, UICommandCollection>(), Right = new Dictionary<string, UICommandCollection>() };

            _allMemorySessions = _dataLoggingConfigurationManager.Value.GetAllSessions(); // was GetAllSessions(filterSameMemoryConfiguration: false); the manager has no such filter, so all sessions, unfiltered, as asked
            foreach (StrictSide side in _allMemorySessions.StrictSides())
            {
                foreach (var memorySession in _allMemorySessions.Value(side))
                {
                    var memorySessionId = memorySession.SessionId;
                    var id = memorySessionId.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    // side and memorySessionId are fresh on each loop pass, so each command's
                    // closure keeps its own session.
                    _sessions.Value(side).Items.Add(new UICommand(() => _dataLoggingConfigurationManager.Value.SetSession(side, memorySessionId)) { Id = id });

                    var numberOfPrograms = memorySession.Programs.Length;
                    var programs = new List<UICommand>();
                    // The loop counter is 1-based for Id and GraphicKey (the third program gets
                    // "...SelectProgram.3" and "Program3"), while the command itself sends the
                    // program's own ProgramSlot.
                    for (var programSlot = 1; programSlot <= numberOfPrograms; programSlot++)
                    {
                        var program = memorySession.Programs[programSlot - 1];
                        programs.Add(new UICommand(() => _dataLoggingConfigurationManager.Value.SetProgram(side, program.ProgramSlot))
                        {
                            Id = $"DataLoggingConfiguration.SelectProgram.{programSlot}",
                            GraphicKey = "Program" + programSlot
                        });
                    }

                    // A repeated session id overwrites the earlier program list for that id.
                    _programsToSessionIdMapping.Value(side)[id] = new UICommandCollection(programs);
                }
                // A side with no sessions gets a disabled picker.
                _sessions.Value(side).IsEnabled = _sessions.Value(side).Items.Count > 0;
            }

            // Created for both sides whatever sessions exist; the third callback guards with
            // HasSide and Any before touching the sessions.
            foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
            {
                _allProgramsCommand.Assign(side, new UICommand(() => _dataLoggingConfigurationManager.Value.SetAllPrograms(side),
                                                     () => ShowProgramSelection,
                                                     () => ShowAllProgramsOption && _allMemorySessions.HasSide(side) && _allMemorySessions.Value(side).Any()) {
                    Id = "DataLoggingConfiguration.SelectProgram.All",
                    LabelKey = "String.DataLoggingConfiguration.Program.All"
                });
            }

            // The backing fields were replaced rather than mutated, so bindings must be told to
            // reread them.
            RaisePropertyChanged(nameof(LeftSessions));
            RaisePropertyChanged(nameof(RightSessions));
            RaisePropertyChanged(nameof(LeftAllProgramsCommand));
            RaisePropertyChanged(nameof(RightAllProgramsCommand));
            RaisePropertyChanged(nameof(ShowLeftPrograms));
            RaisePropertyChanged(nameof(ShowRightPrograms));
        }
    }
}
