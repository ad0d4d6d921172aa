/*
 * Shows the memory sessions recorded for one hearing-aid side and the programs inside each
 * session, lets the user pick a session and then one program or all programs, and reflects the
 * stored configuration back into that selection. InitializeSessions takes a snapshot of all
 * sessions and builds one session command per session, plus a program command collection keyed by
 * the session id string. UpdateSessionLabels then fills in date labels by index, and
 * SelectCurrentConfiguration checks the configured session and program. A selection-changed event
 * only reapplies the selection, while a requery or instrument-settings event rebuilds everything.
 * Every step reads the shared fields, so the rebuild must run before the other two.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.ApplicationService.ProtocolDataConverter;
// using Galmeria.Phoenix.BusinessLogic.CommonTypes;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.DataLoggingConfiguration
{
    [Export(typeof(DataLoggingConfigurationViewModel), IsSingleton = false)]
    public class DataLoggingConfigurationViewModel
        : PhoenixViewModelBase
    {
        /// <summary>
        /// Rebuilt by InitializeSessions with one item per memory session of Side, in the same
        /// order as allMemorySessions, which UpdateSessionLabels relies on by index.
        /// </summary>
        private HierarchicalUIData sessions;
        private IUICommand allProgramsCommand;

        /// <summary>
        /// Keyed by the session id in invariant-culture string form, the same text used as the Id
        /// of each session item; each value holds one command per program, in the session's
        /// Programs array order.
        /// </summary>
        private IDictionary<string, UICommandCollection> programsToSessionIdMapping;

        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        private readonly Lazy<IDataLoggingConfigurationManager> dataLoggingConfigurationManager;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

        /// <summary>
        /// Snapshot from GetAllSessions, taken at each rebuild; it may have no entry for Side, in
        /// which case the view stays empty.
        /// </summary>
        private Sideable<MemorySession[]> allMemorySessions;

        [ImportingConstructor]
        public DataLoggingConfigurationViewModel(Lazy<IDataLoggingManager> dataLoggingManager, Lazy<IDataLoggingConfigurationManager> dataLoggingConfigurationManager,
            Lazy<IProgramInfoProvider> programInfoProvider, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
            this.dataLoggingConfigurationManager = dataLoggingConfigurationManager;
            this.programInfoProvider = programInfoProvider;
            this.displayDateTimeProvider = displayDateTimeProvider;
        }

        /// <summary>
        /// Read at the moment each lookup or command runs, because the command lambdas read
        /// this.Side when invoked rather than when built.
        /// </summary>
        public StrictSide Side { get; set; }
        public bool ShowProgramSelection { get; set; }
        public bool ShowAllProgramsOption { get; set; }

        public HierarchicalUIData Sessions { get { return this.sessions; } }

        public IUICommand AllProgramsCommand { get { return this.allProgramsCommand; } }

        public UICommandCollection Programs
        {
            get { return GetBackingValue<UICommandCollection>(); }
            private set { SetBackingValue(value); }
        }

        public string ProgramName
        {
            get
            {
                return GetBackingValue<string>();
            }
            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Computed rather than stored, so callers raise its change by hand whenever Programs or
        /// the sessions are replaced.
        /// </summary>
        public bool ShowPrograms => ShowProgramSelection && this.Programs != null && this.Programs.Any();

        public override void Initialize()
        {
            // Logging manager session data is cleared before base initialization and before the
            // sessions are rebuilt below.
            this.dataLoggingManager.Value.ClearSessionsData();

            base.Initialize();

            InitializeSessionsAndCurrentConfiguration();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<DataLoggingSelectionChangedEvent>(this.OnDataLoggingConfigurationChanged);
            this.SubscribeToEvent<DataLoggingRequerySuggestedEvent>(this.OnLoggingDataRequerySuggested);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<DataLoggingSelectionChangedEvent>(this.OnDataLoggingConfigurationChanged);
            this.UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(this.OnLoggingDataRequerySuggested);
        }

        /// <summary>
        /// Instrument settings changed, so session data is cleared and rebuilt here, then
        /// DataLoggingRequerySuggestedEvent is published so that its subscribers, including
        /// OnLoggingDataRequerySuggested, rebuild without clearing.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            this.dataLoggingManager.Value.ClearSessionsData();

            InitializeSessionsAndCurrentConfiguration();

            this.PublishEvent(new DataLoggingRequerySuggestedEvent());
        }

        [LanguageChangeAware]
        private void UpdateSessionLabels()
        {
            // Nothing to label when the snapshot has no sessions for Side.
            if (!this.allMemorySessions.HasSide(Side))
            {
                return;
            }

            // The localized format takes the start date as {0} and the end date as {1}; dates are
            // already formatted for display, so string.Format uses the invariant culture.
            string dateFormatting = this.GetLocalizedString("String.DataLogging.MemorySession.Label.Format(StartDate.EndDate)");

            // Index i pairs allMemorySessions[i] with sessions.Items[i], which holds because
            // InitializeSessions adds exactly one item per memory session in the same order.
            for (int i = 0; i < this.allMemorySessions.Value(Side).Length; i++)
            {
                string startDate = this.displayDateTimeProvider.Value.ToShortDateString(this.allMemorySessions.Value(Side)[i].StartDate);
                string endDate = this.displayDateTimeProvider.Value.ToShortDateString(this.allMemorySessions.Value(Side)[i].EndDate);

                this.sessions.Items[i].Label = string.Format(CultureInfo.InvariantCulture, dateFormatting, startDate, endDate);
            }
        }

        private void SelectCurrentConfiguration()
        {
            var configuration = this.dataLoggingManager.Value.GetConfiguration();
            if (!configuration.HasSide(this.Side))
            {
                return;
            }

            Sideable<UICommandCollection> commandsPerSide = new Sideable<UICommandCollection>();

            var sideConfiguration = configuration.Value(this.Side);

            string currentlySelectedSessionId = sideConfiguration.SessionId.ToString(CultureInfo.InvariantCulture);

            // Single throws if no session item, or more than one, has the configured SessionId.
            this.sessions.SelectedItem = sessions.Items.Single(session => session.Id == currentlySelectedSessionId);

            // Because && binds tighter than ||, this is true when program selection is hidden, or
            // when the configuration selects all programs and the all option is shown; for
            // example, selection shown, all selected but option hidden gives false, so a single
            // program gets checked instead.
            bool isAllProgramsSelected = !ShowProgramSelection || sideConfiguration.IsAllProgramsSelected && ShowAllProgramsOption;
            this.allProgramsCommand.IsChecked = isAllProgramsSelected;

            // The dictionary indexer throws KeyNotFoundException if the configured session id was
            // not built by InitializeSessions.
            commandsPerSide.Assign(this.Side, programsToSessionIdMapping[currentlySelectedSessionId]);

            // Command i matches Programs[i] of the configured session, since the collection was
            // built in that order; at most the command whose ProgramSlot equals the configured
            // slot is checked, and none while all programs are selected.
            for (int i = 0; i < commandsPerSide.Value(this.Side).Count; ++i)
            {
                LoggingProgram memoryProgram = this.allMemorySessions.Value(this.Side).Single(
                    memorySession => memorySession.SessionId == sideConfiguration.SessionId).Programs[i];

                commandsPerSide.Value(this.Side)[i].IsChecked = !isAllProgramsSelected && memoryProgram.ProgramSlot == sideConfiguration.ProgramSlot;
            }

            this.Programs = commandsPerSide.Value(this.Side);
            // ShowPrograms depends on Programs, so its change is announced explicitly.
            RaisePropertyChanged(nameof(ShowPrograms));

            UpdateProgramName();
        }

        [LanguageChangeAware]
        private void UpdateProgramName()
        {
            var configuration = this.dataLoggingManager.Value.GetConfiguration();
            if (!configuration.HasSide(this.Side))
            {
                return;
            }

            var sideConfiguration = configuration.Value(this.Side);

            if (!ShowProgramSelection
                || (sideConfiguration.IsAllProgramsSelected && ShowAllProgramsOption))
            {
                ProgramName = string.Empty;
                return;
            }

            // Single throws if the configured session is missing, while SingleOrDefault gives null
            // when the session has no program in the configured slot, which yields an empty name
            // below.
            var memoryProgram = this.allMemorySessions.Value(this.Side).Single(
                memorySession => memorySession.SessionId == sideConfiguration.SessionId).Programs.SingleOrDefault(
                    memoryProgram => memoryProgram.ProgramSlot == sideConfiguration.ProgramSlot);

            if (memoryProgram == null)
            {
                ProgramName = string.Empty;
                return;
            }

            // Empty template or rationale names are passed as null rather than as objects with an
            // empty Name.
            var template = string.IsNullOrEmpty(memoryProgram.ProgramTemplate) ? null : new BusinessLogic.ProgramTemplate { Name = memoryProgram.ProgramTemplate };
            var rationale = string.IsNullOrEmpty(memoryProgram.RationaleName) ? null : new BusinessLogic.Rationale { Name = memoryProgram.RationaleName };
            ProgramName = this.programInfoProvider.Value.GetProgramDisplayString(sideConfiguration.ProgramSlot, template, rationale);
        }

        private void OnDataLoggingConfigurationChanged(DataLoggingSelectionChangedEvent args)
        {
            SelectCurrentConfiguration();
        }

        private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent obj)
        {
            InitializeSessionsAndCurrentConfiguration();
        }

        /// <summary>
        /// Order matters: InitializeSessions creates the items and the mapping, UpdateSessionLabels
        /// indexes the items, and SelectCurrentConfiguration looks both up by session id.
        /// </summary>
        private void InitializeSessionsAndCurrentConfiguration()
        {
            InitializeSessions();

            UpdateSessionLabels();

            SelectCurrentConfiguration();
        }

        private void InitializeSessions()
        {
            // Fresh empty objects are assigned first, so if Side has no sessions the early return
            // leaves an empty view instead of stale commands.
            this.allProgramsCommand = new UICommand();
            this.sessions = new HierarchicalUIData();
            this.programsToSessionIdMapping = new Dictionary<string, UICommandCollection>();

            allMemorySessions = this.dataLoggingConfigurationManager.Value.GetAllSessions();

            if (!this.allMemorySessions.HasSide(this.Side))
            {
                return;
            }

            foreach (MemorySession memorySession in allMemorySessions.Value(this.Side))
            {
                // Copied to locals so each session command's lambda captures this iteration's id.
                int sessionId = memorySession.SessionId;
                string sessionIdStringRepresentation = sessionId.ToString(CultureInfo.InvariantCulture);

                this.sessions.Items.Add(new UICommand(
                    () => this.dataLoggingConfigurationManager.Value.SetSession(this.Side, sessionId))
                {
                    Id = sessionIdStringRepresentation
                });

                int loggingProgramCount = memorySession.Programs.Length;

                List<UICommand> loggingPrograms = new List<UICommand>();

                // Counts from 1 so that i doubles as the displayed program number; for example,
                // the third program gets Id "DataLoggingConfiguration.SelectProgram.3" and
                // LabelKey "String.Common.ProgramSlot.Program3", while its data comes from
                // Programs[2].
                for (int i = 1; i <= loggingProgramCount; ++i)
                {
                    LoggingProgram program = memorySession.Programs[i - 1];

                    UICommand uiProgramCommand = new UICommand(
                        () => dataLoggingConfigurationManager.Value.SetProgram(Side, program.ProgramSlot))
                    {
                        Id = "DataLoggingConfiguration.SelectProgram." + i,
                        // It does not appear that any accurate name exists in the MemoryProgram
                        // structure, thus we will revert to a programmatically generated name
                        // that does not rely on accurate labling. "ProgramSlot" also has the issue
                        // of not being accurate in all situations, thus we will be using values of
                        // [1,2,3,4] instead of the undependable ProgramSlot values
                        LabelKey = $"String.Common.ProgramSlot.Program{i}"
                    };
                    // The description is computed each time it is asked for, from template and
                    // rationale only, without the slot that UpdateProgramName passes.
                    uiProgramCommand.SetResourceDescriptionDelegate(() =>
                    {
                        var template = string.IsNullOrEmpty(program.ProgramTemplate) ? null : new BusinessLogic.ProgramTemplate { Name = program.ProgramTemplate };
                        var rationale = string.IsNullOrEmpty(program.RationaleName) ? null : new BusinessLogic.Rationale { Name = program.RationaleName };
                        return programInfoProvider.Value.GetProgramDisplayString(template, rationale);
                    });
                    loggingPrograms.Add(uiProgramCommand);
                }

                // The indexer overwrites on a duplicate session id, whereas sessions.Items would
                // then hold two items with that Id and the Single lookup in
                // SelectCurrentConfiguration would throw.
                this.programsToSessionIdMapping[sessionIdStringRepresentation] = new UICommandCollection(loggingPrograms);
            }

            // The session selector is disabled when Side has no sessions.
            this.sessions.IsEnabled = this.sessions.Items.Count > 0;

            // The two delegates after the action are evaluated on demand, so they see
            // ShowProgramSelection, ShowAllProgramsOption and the current snapshot at that time;
            // the last one also requires at least one session on Side.
            this.allProgramsCommand = new UICommand(
                () => dataLoggingConfigurationManager.Value.SetAllPrograms(Side), ()=>ShowProgramSelection,
                () => ShowAllProgramsOption && this.allMemorySessions.HasSide(this.Side) && allMemorySessions.Value(this.Side).Any())
            {
                Id = "DataLoggingConfiguration.SelectProgram.All",
                LabelKey = "String.DataLoggingSummary.ProgramSelector.AllPrograms.Label"
            };

            // Sessions and AllProgramsCommand are plain getters over fields, so replacing those
            // fields is announced by hand.
            RaisePropertyChanged(nameof(Sessions));
            RaisePropertyChanged(nameof(ShowPrograms));
            RaisePropertyChanged(nameof(AllProgramsCommand));
        }
    }
}
