namespace Galmeria.Phoenix.GenieViews.GraphSelector
{
    #region Using Directives

    using System;
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.AutoFit;
    using Galmeria.Phoenix.CommonUI.Support.Verifit;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.GenieViews.Verifit;

    #endregion

    /// <summary>
    /// Clfs graph selector UI containing the levels that the pure-tone Clfs curve should be measured for.
    /// </summary>
    [Export(typeof(ClfsGraphSelectorViewModel), IsSingleton = false)]
    public class ClfsGraphSelectorViewModel : GraphSelectorViewModel, ILoggable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ClfsGraphSelectorViewModel class.
        /// </summary>
        /// <param name="preferenceManager">The preference manager.</param>
        /// <param name="sortingService">The sorting service.</param>
        /// <param name="verifitState">Holds verifit state.</param>
        /// <param name="graphSelectorManager">The GraphSelectorManager.</param>
        /// <param name="viewModelSupport">The phoenix viewmodel support.</param>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="verifitSupport">Support methods for Verifit.</param>
        /// <param name="isMeasurementRunningSupport">Support method for evaluating whether a measurement is running</param>
        /// <param name="logging">The logging.</param>
        [ImportingConstructor]
        public ClfsGraphSelectorViewModel(
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<ISortingService> sortingService,
            Lazy<IVerifitStateManager> verifitState,
            Lazy<IGraphSelectorManager> graphSelectorManager,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            Lazy<IIsMeasurementRunningSupport> isMeasurementRunningSupport,
            [Instance(IsOptional = true)]
            Lazy<ILogging<GraphSelectorViewModel>>? logging = default)
            : base(graphSelectorManager, viewModelSupport, isMeasurementRunningSupport, logging)
        {
            this.preferenceManager = preferenceManager;
            this.sortingService = sortingService;
            this.verifitState = verifitState;
            this.fittingSupport = fittingSupport;
            this.verifitSupport = verifitSupport;
            // The event aggregator is taken from viewModelSupport and passed to each
            // HierarchicalUICommand created here.
            this.eventAggregator = viewModelSupport.EventAggregator;
        }

        #endregion

        #region Overrides of GraphSelectorViewModel

        /// <inheritdoc />
        protected override void SetSelectedOptions()
        {
            base.SetSelectedOptions();

            // The preference value is an array of numeric levels. It is matched against the string
            // keys after converting each key with VerifitLevelConverter.ToValue.
            var preferencePath = VerifitSupport.VerifitInputLevelsPreferencePath;
            var preferences = this.preferenceManager.Value.GetPreference<double[]>(preferencePath);

            // Preferences can only be applied once the levels are known and the command exists.
            // Otherwise selectedLevels keeps its previous value. A missing preference also leaves
            // the current selection untouched.
            if (preferences != null && this.allPossibleLevels != null && this.allPossibleLevels.Length > 0 && this.inputLevelsCache != null)
            {
                // Cast IDs to double and compare it with preferences.
                this.selectedLevels = this.allPossibleLevels
                                          .Where(c => preferences.Contains(VerifitLevelConverter.ToValue(c)))
                                          .ToArray();

                // Because subcommands were recreated in method 'InitializeOptions' it is necessary to synchronize IsChecked state for them from selectedLevels.
                this.Log().Debug(FormattableString.Invariant($"Preferences updated. Synchronizing IsChecked state with preferences: {string.Join(",", this.selectedLevels)}"));
                this.UpdateInputLevelSubcommands();
            }
        }

        /// <inheritdoc />
        protected override void OnGraphConfigurationChanged(GraphConfigurationChangedEvent changedEvent)
        {
        }

        /// <inheritdoc />
        protected override void InitializeOptions()
        {
            base.InitializeOptions();

            // The command is created only once and reused across InitializeOptions calls. Its
            // subcommands are filled in when they are empty, for example because the levels were
            // not yet loaded the first time.
            if (this.inputLevelsCache == null)
            {
                this.CreateInputLevelsCommand();
            }
            else if (this.inputLevelsCache.Subcommands.Count == 0)
            {
                // If 'inputLevelsCache' is already created but its 'subcommands' have been cleared for any reason then update them.
                this.UpdateInputLevelSubcommands();
            }

            // With the new front end, the command is added only if a Graph Settings group exists
            // in OtherSettings. Without that group it is not shown at all.
            if (this.IsNewFrontEndEnabled())
            {
                // Add InputLevels as subcommand to Graph Settings instead of Other Settings section.
                if (this.OtherSettings.FirstOrDefault(cmd => cmd.Id == GraphSelectorViewModel.GraphSettingsId) is HierarchicalUICommand graphSettingsGroup)
                {
                    graphSettingsGroup.Subcommands.Add(this.inputLevelsCache);
                }
            }
            else
            {
                // Inserting at index 0 puts the input levels first in Options. InputLevelsCommand
                // returns the cached command, so CanChangeLevels works wherever it is placed.
                this.Options.Insert(0, this.inputLevelsCache);
            }
        }

        /// <inheritdoc />
        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            this.RegisterCondition("CanExecuteClfsAvailableCurves", this.CanChangeAvailableCurves);
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<MeasurementResponseChangedEvent>(this.OnResponseChanged);
            this.SubscribeToEvent<MeasurementStateChangedEvent>(this.OnMeasurementStateChanged);
        }

        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<MeasurementResponseChangedEvent>(this.OnResponseChanged);
            this.UnsubscribeFromEvent<MeasurementStateChangedEvent>(this.OnMeasurementStateChanged);
        }

        /// <summary>
        /// Handles <see cref="MeasurementResponseChangedEvent"/> to check which input levels fit levels are available.
        /// </summary>
        /// <param name="e">Holds information from event <see cref="MeasurementResponseChangedEvent"/>.</param>
        private void OnResponseChanged(MeasurementResponseChangedEvent e)
        {
            // Events from other fitting sessions are ignored. Once the command exists and the
            // levels are loaded, further responses change nothing. Only while the levels are still
            // missing do they trigger a rebuild.
            if (this.fittingSupport.Value.SessionId != e.FittingSessionId || (this.inputLevelsCache != null && this.allPossibleLevels != null && this.allPossibleLevels.Length > 0))
            {
                return;
            }

            this.InitializeOptions();
            this.SetSelectedOptions();
        }

        /// <summary>
        /// Handles event <see cref="MeasurementStateChangedEvent"/>.
        /// </summary>
        /// <param name="e">Holds information from event <see cref="MeasurementStateChangedEvent"/>.</param>
        private void OnMeasurementStateChanged(MeasurementStateChangedEvent e)
        {
            // Synchronization with the tool happens only when a measurement of this session
            // completes. Intermediate states are skipped.
            if (e.FittingSessionId != this.fittingSupport.Value.SessionId || e.MeasurementState != RemMeasurementState.Completed)
            {
                return;
            }

            // Synchronize IsChecked state in Verifit with preference.
            this.SynchronizePreferenceWithSelectionInVerifitTool();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles execution of command InputLevels.
        /// </summary>
        private void ExecuteChangeInputLevel()
        {
            // Store selected name keys in preference.
            var preferencePath = VerifitSupport.VerifitInputLevelsPreferencePath;

            // Preferences store numeric levels (double[]), while the subcommand ids are the string
            // level keys. VerifitLevelConverter maps between the two in both directions. This
            // assumes inputLevelsCache was created before any subcommand could run. An empty
            // selection stores an empty array.
            var selectedNameKeys = this.inputLevelsCache!.Subcommands.Where(c => c.IsChecked).Select(c => c.Id).ToArray();
            var levels = selectedNameKeys.Select(VerifitLevelConverter.ToValue).ToArray();

            this.preferenceManager.Value.SetPreference(preferencePath, levels, null);

            if (this.Log().IsInfoEnabled)
            {
                var msg = FormattableString.Invariant($"Input levels has been changed. Selected levels: {string.Join(",", selectedNameKeys)}");
                this.Log().Info(msg);
            }
        }

        /// <summary>
        /// Gets the input levels command.
        /// </summary>
        private HierarchicalUICommand? InputLevelsCommand => this.inputLevelsCache;

        private bool CanChangeAvailableCurves(object? arg)
        {
            return this.CanChangeLevels();
        }

        /// <summary>
        /// Gets a value indicating whether the levels can be changed.
        /// </summary>
        private bool CanChangeLevels()
        {
            var inputLevels = this.InputLevelsCommand;
            // Levels cannot be changed while the Verifit tool is measuring or connecting, or while
            // no levels have been loaded.
            return inputLevels != null && inputLevels.Subcommands.Count > 0 && !this.verifitSupport.Value.IsMeasuringOrConnecting;
        }

        /// <summary>
        /// Creates the input levels command.
        /// </summary>
        private void CreateInputLevelsCommand()
        {
            // The parent command does nothing when run. It exists to carry the CanExecute
            // condition, and selection happens through its subcommands.
            var inputLevelsCommand = new UICommand(() => { }, this.CanChangeLevels);

            this.inputLevelsCache = new HierarchicalUICommand(inputLevelsCommand, this.eventAggregator)
            {
                Id = ClfsGraphSelectorViewModel.InputlevelsId,
                GraphicKey = ClfsGraphSelectorViewModel.InputlevelsId,
                DescriptionKey = ClfsGraphSelectorViewModel.Prefix + "InputLevels.Description",
            };

            this.UpdateInputLevelSubcommands();
        }

        /// <summary>
        /// Updates the input levels sub commands.
        /// </summary>
        private void UpdateInputLevelSubcommands()
        {
            if (this.inputLevelsCache is null)
            {
                return;
            }

            // allPossibleLevels is loaded once from the Verifit state and kept after that. While
            // the state has no levels yet, this method leaves the subcommands empty. A later
            // MeasurementResponseChangedEvent then retries through InitializeOptions.
            if (this.allPossibleLevels.Length == 0)
            {
                // Distinct is applied to the state entries before their keys are taken. Duplicate
                // keys with differing entries could therefore remain.
                this.allPossibleLevels = this.verifitState.Value.State.GetAllInputLevels.Distinct().Select(x => x.Key).ToArray();
                if (this.allPossibleLevels.Length == 0)
                {
                    // The levels hasn't been loaded.
                    return;
                }
            }

            // Sort them according to the order the component provides.
            var snapshot = this.sortingService.Value.Sort(
                ClfsGraphSelectorViewModel.InputLevelsSortingContext,
                this.allPossibleLevels,
                c => c).ToArray();

            var subcommands = new UICollection<IUICommand>();
            foreach (var level in snapshot)
            {
                var nameKey = level.ToString();
                // Every level subcommand shares one handler, which rewrites the whole selection to
                // preferences.
                var command = new UICommand(this.ExecuteChangeInputLevel)
                {
                    Id = nameKey,
                    LabelKey = $"String.Verifit.GraphInputLevel.{nameKey}.Label",
                    IsChecked = this.selectedLevels.Contains(nameKey),
                };
                subcommands.Add(command);
            }

            // Only create new command if the ids are different or the subcommand count does not match.
            if (subcommands.Count != this.inputLevelsCache.Subcommands.Count || !subcommands.Select(x => x.Id).SequenceEqual(this.inputLevelsCache.Subcommands.Select(y => y.Id)))
            {
                this.inputLevelsCache.Subcommands.Clear();
                foreach (var item in subcommands)
                {
                    this.inputLevelsCache.Subcommands.Add(item);
                }
            }
            else
            {
                for (var i = 0; i < this.inputLevelsCache.Subcommands.Count; i++)
                {
                    this.inputLevelsCache.Subcommands[i].IsChecked = subcommands[i].IsChecked;
                }
            }

            this.LogCheckedCommands();
        }

        /// <summary>
        /// Synchronize levels in preference and levels in Verifit tool:<para>
        /// - Set selection in preference which are selected in RemoteData.InputLevelsList. <para>
        /// - Call to set selection of levels in Verifit.
        /// </para>
        /// </summary>
        private void SynchronizePreferenceWithSelectionInVerifitTool()
        {
            if (this.inputLevelsCache is null)
            {
                return;
            }

            // The levels selected in the tool replace the local selection. Example: tool {"65"} and
            // local {"55","65"} give {"65"}.
            this.selectedLevels = this.verifitState.Value.State.SelectedInputLevels.Select(c => c.Key).Distinct().ToArray();

            // Because subcommands were recreated in method 'InitializeOptions' it is necessary to synchronize IsChecked state for them from selectedLevels.
            this.UpdateInputLevelSubcommands();

            // IsChecked for subcommands are changed and need to update preference.
            this.Log().Debug(FormattableString.Invariant($"Synchronizing input levels with Verifit tool. Selected levels in tool: {string.Join(",", this.selectedLevels)}"));
            // This writes the preference from the IsChecked states just refreshed above. It must
            // come after UpdateInputLevelSubcommands, or the preference would be written from
            // stale check states.
            this.ExecuteChangeInputLevel();
        }

        /// <summary>
        /// Logs checked commands.
        /// </summary>
        private void LogCheckedCommands()
        {
            // Building the id list is skipped unless debug logging is enabled.
            if (this.inputLevelsCache is null || !this.Log().IsDebugEnabled)
            {
                return;
            }

            var idArray = this.inputLevelsCache.Subcommands.Where(c => c.IsChecked).Select(x => x.Id).ToArray();
            this.Log().Debug(FormattableString.Invariant($"Input levels selector checked commands ids: {string.Join(",", idArray)}"));
        }

        /// <summary>
        /// Returns all levels in pure-tone output result.
        /// </summary>
        /// <param name="output">Pure-tone output results.</param>
        /// <returns>Distinct levels in pure-tone output, if any.</returns>
        private static string[]? GetLevels(VerifitMeasurementResult[]? output)
        {
            // Entries with a null or empty InputLevelKey are dropped. A null input returns null,
            // not an empty array.
            return output?.Where(c => !string.IsNullOrEmpty(c.InputLevelKey)).Select(c => c.InputLevelKey).Distinct().ToArray();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Sorting context for the input levels
        /// </summary>
        private const string InputLevelsSortingContext = "Clfs.InputLevels";

        /// <summary>
        /// Input levels id.
        /// </summary>
        private const string InputlevelsId = "InputLevels";

        /// <summary>
        /// Prefix for localization constants.
        /// </summary>
        private const string Prefix = "String.Graph.Options.";

        /// <summary>
        /// All supplied levels, if any.
        /// </summary>
        private string[] allPossibleLevels = Array.Empty<string>();

        /// <summary>
        /// Caches the preference manager
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;

        /// <summary>
        /// Holds sorting service.
        /// </summary>
        private readonly Lazy<ISortingService> sortingService;

        /// <summary>
        /// Holds verifit state.
        /// </summary>
        private readonly Lazy<IVerifitStateManager> verifitState;

        /// <summary>
        /// Provides fitting session id.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;

        /// <summary>
        /// Caches the eventaggregator.
        /// </summary>
        private readonly Lazy<IEventAggregator> eventAggregator;

        /// <summary>
        /// ViewModel for InputLevelsSelector.
        /// </summary>
        private HierarchicalUICommand? inputLevelsCache;

        /// <summary>
        /// The levels that was selected, if any.
        /// </summary>
        private string[] selectedLevels = Array.Empty<string>();

        /// <summary>
        /// Support methods for Verifit.
        /// </summary>
        private readonly Lazy<IVerifitSupport> verifitSupport;

        #endregion
    }
}
