/*
 * Shows the advanced noise-suppression settings of the active fitting session's active program as
 * selectable UI commands, and writes the user's choice back as a trimmer change with an undo
 * action. Initialize first builds per-trimmer creation data. It then reads trimmers and prescribed
 * trimmers, rebuilds the two extended option groups, refreshes the factory-built controls and the
 * side and phone-program state, and finally snapshots the instruments. Event handlers for the same
 * session rerun parts of that setup, while trimmer-change events update the existing option groups
 * in place. Each option command calls ChangeTrimmer, which skips unchanged values, opens an undo
 * action labelled for the affected sides and then modifies the trimmer.
 */
namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvanced
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;
    using Galmeria.Phoenix.GenieViews.NoiseSuppression;
    using Galmeria.Phoenix.GenieViews.NoiseSuppressionControls;

    [Export(typeof(NoiseSuppressionAdvancedViewModel), IsSingleton = false)]
    public class NoiseSuppressionAdvancedViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Joins a trimmer name and one of its values into an item id. For example,
        /// "OmniDirectionalityPatterns" and "X" give "OmniDirectionalityPatterns.X". Item ids built
        /// this way are compared with the current value's id to decide which item is checked.
        /// </summary>
        private const string TrimmerValueIdFormat = "{0}.{1}";

        // Trimmer names
        private static readonly string[] TrimmerNames =
        {
            "NoiseReductionAttenuationInSimple", "NoiseReductionAttenuationInComplex", "BeamFormerAndNoiseReductionTransition", "NoiseManagement", "BeamFormerPattern", "OmniDirectionalityPatterns", "DynamicTargetLossCompensation"
        };

        private readonly NoiseManagementToggle noiseManagementToggle;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;

        /// <summary>
        /// Instrument snapshot set by InitializeInstruments. SupportsMce reads it per side, so
        /// ChangeTrimmer for trimmers other than DynamicTargetLossCompensation relies on it having
        /// been loaded.
        /// </summary>
        private Sideable<InstrumentKey> instruments;

        /// <summary>
        /// Built once in InitializeCreationData and reused on every rebuild and update.
        /// GetSortedTrimmerValues may fill in its ContextName the first time it is used.
        /// </summary>
        private HierarchicalCreationData dynamicTargetLossCompensationCreationData;
        private HierarchicalCreationData omniDirectionalityPatternsCreationData;

        protected virtual string NRTransitionTrimmerSortingContext => "BeamFormerAndNoiseReductionTransition";

        protected virtual string LabelKeyPrefix => "String.NoiseSuppression";

        /// <summary>
        /// Formatted with the trimmer name and the new value. With the default,
        /// "DynamicTargetLossCompensation" and "V" give
        /// "String.UndoRedo.NoiseSuppression.DynamicTargetLossCompensation.V".
        /// </summary>
        protected virtual string UndoRedoIdFormat => "String.UndoRedo.NoiseSuppression.{0}.{1}";

        public TrimmerBasedHierarchicalUIData NoiseReductionSimple
        {
            get => this.GetBackingValue<TrimmerBasedHierarchicalUIData>();
            private set => this.SetBackingValue(value);
        }

        public TrimmerBasedHierarchicalUIData NoiseReductionComplex
        {
            get => this.GetBackingValue<TrimmerBasedHierarchicalUIData>();
            private set => this.SetBackingValue(value);
        }

        public TrimmerBasedHierarchicalUIData NoiseReductionTransition
        {
            get => this.GetBackingValue<TrimmerBasedHierarchicalUIData>();
            private set => this.SetBackingValue(value);
        }

        public ExtendedHierarchicalUIData DynamicTargetLossCompensation
        {
            get => this.GetBackingValue<ExtendedHierarchicalUIData>();
            private set => this.SetBackingValue(value);
        }

        public ExtendedHierarchicalUIData OmniDirectionalityPatterns
        {
            get => this.GetBackingValue<ExtendedHierarchicalUIData>();
            private set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Created once by the factory in the constructor and never replaced. It re-initializes
        /// itself in InitializeNoiseSuppression and handles its own events.
        /// </summary>
        public TrimmerBasedHierarchicalUIData BeamFormerPattern { get; }

        /// <summary>
        /// Exposes the factory-built toggle so the view can bind to it.
        /// </summary>
        public TrimmerBasedToggleCommand NoiseManagement => this.noiseManagementToggle;

        [ZENTATRAObsolete]
        public UICommand ShowHelpCommand
        {
            get => this.GetBackingValue<UICommand>();
            private set => this.SetBackingValue(value);
        }

        public string Side
        {
            get => this.GetBackingValue<string>();
            private set => this.SetBackingValue(value);
        }

        public string PhoneProgramSide
        {
            get => this.GetBackingValue<string>();
            private set => this.SetBackingValue(value);
        }

        public bool IsPhoneProgramNoticeVisible
        {
            get => this.GetBackingValue<bool>();
            private set => this.SetBackingValue(value);
        }

        public bool HasSingleMicHearingInstrumentsOnly
        {
            get => this.GetBackingValue<bool>();
            private set => this.SetBackingValue(value);
        }

        public bool IsAvailable
        {
            get => this.GetBackingValue<bool>();
            private set => this.SetBackingValue(value);
        }

        protected virtual bool CreateNoiseReductionTransitionItemsTooltips => false;

        protected virtual bool IsNoiseSuppressionAdvancedNext => false;

        [ImportingConstructor]
        public NoiseSuppressionAdvancedViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<ISortingService> sortingService,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<INoiseSuppressionControlsFactory> noiseSuppressionControlsFactory)
            : base(viewModelSupport)
        {
            // The services stay Lazy, so each one is resolved only when a method first reads
            // .Value.
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.sortingService = sortingService;
            this.selectionSupport = selectionSupport;
            this.programInfoProvider = programInfoProvider;
            this.noiseSuppressionSupport = noiseSuppressionSupport;

            this.BeamFormerPattern = noiseSuppressionControlsFactory.Value.CreateBeamFormerPattern();
            this.noiseManagementToggle = noiseSuppressionControlsFactory.Value.CreateNoiseManagementToggle();

            // The virtual UndoRedoIdFormat, LabelKeyPrefix and tooltip flags are read here, so a
            // derived class's overrides shape these controls. Those overrides run before the
            // derived constructor body, so they must not depend on state set there.
            bool isGen71 = this.IsFeatureEnabled(FeatureName.Gen71);
            this.NoiseReductionComplex = noiseSuppressionControlsFactory.Value.CreateNoiseAttenuationComplex(this.UndoRedoIdFormat, this.LabelKeyPrefix, isGen71);
            this.NoiseReductionSimple = noiseSuppressionControlsFactory.Value.CreateNoiseAttenuationSimple(this.UndoRedoIdFormat, this.LabelKeyPrefix, isGen71);
            this.NoiseReductionTransition = noiseSuppressionControlsFactory.Value.CreateNoiseReductionTransition(this.UndoRedoIdFormat, this.LabelKeyPrefix, isGen71, this.CreateNoiseReductionTransitionItemsTooltips, this.IsNoiseSuppressionAdvancedNext);
        }

        /// <summary>
        /// Order matters. InitializeNoiseSuppression reads the creation-data fields, which stay
        /// null until InitializeCreationData has run.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.InitializeCreationData();

            this.InitializeNoiseSuppression();
            this.InitializeInstruments();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Runs the shared "OpenHelp" command with this view's HelpId as the parameter.
            this.ShowHelpCommand = new UICommand(() => ((ICommand)this.GetCommand("OpenHelp")).Execute(this.HelpId))
            {
                Id = "Help"
            };
        }

        /// <summary>
        /// Besides its own handlers, each child control subscribes itself. UnsubscribeFromEvents
        /// mirrors this list, so a control added here must be added there too.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<ProgramManagerStateChangedEvent>(this.OnProgramManagerStateChanged);
            this.SubscribeToEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
            this.SubscribeToEvent<ClientAgeChangedEvent>(this.OnClientAgeChangedEvent);

            this.BeamFormerPattern.SubscribeToEvents();
            this.NoiseReductionComplex.SubscribeToEvents();
            this.NoiseReductionSimple.SubscribeToEvents();
            this.noiseManagementToggle.SubscribeToEvents();
            this.NoiseReductionTransition.SubscribeToEvents();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(this.OnProgramManagerStateChanged);
            this.UnsubscribeFromEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
            this.UnsubscribeFromEvent<ClientAgeChangedEvent>(this.OnClientAgeChangedEvent);

            this.BeamFormerPattern.UnsubscribeFromEvents();
            this.NoiseReductionComplex.UnsubscribeFromEvents();
            this.NoiseReductionSimple.UnsubscribeFromEvents();
            this.noiseManagementToggle.UnsubscribeFromEvents();
            this.NoiseReductionTransition.UnsubscribeFromEvents();
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // With a null event the null-conditional yields null, which only matches a null
            // session id. On a match, both the settings and the instrument snapshot are reloaded
            // because the instrument settings may have changed.
            if (eventData?.FittingSessionId == this.ActiveFittingSessionId)
            {
                this.InitializeNoiseSuppression();
                this.InitializeInstruments();
            }
        }

        /// <summary>
        /// The event is dereferenced without a null check. Only the noise-suppression data is
        /// reloaded; the instrument snapshot is kept.
        /// </summary>
        private void OnClientAgeChangedEvent(ClientAgeChangedEvent e)
        {
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                this.InitializeNoiseSuppression();
            }
        }

        public override string HelpId { get; } = "Help.18_Fitting_OpenSoundNavigator";

        protected virtual void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // A program-manager state change can switch the active program, so all trimmer-based
            // data is re-read for the session.
            if (e?.FittingSessionId == this.ActiveFittingSessionId)
            {
                this.InitializeNoiseSuppression();
            }
        }

        protected virtual void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            string fittingSessionId = e.FittingSessionId;

            if (fittingSessionId != this.ActiveFittingSessionId)
            {
                return;
            }

            // Used below to keep only changes in the program that is active now; changes to other
            // programs are ignored.
            string currentSlot = this.programManager.Value.GetActiveProgram(fittingSessionId).ToLocatorName();

            // A path passes only if all three hold: its name is in TrimmerNames, its configuration
            // part is "NoiseSuppression", and its program part equals the active slot's locator
            // name.
            string[] trimmerPaths = e.TrimmerPath
                .Where(path => TrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Name))
                       && TrimmerPath.GetPart(path, TrimmerPathKey.NoiseSuppressionConfigurationName) == "NoiseSuppression"
                       && TrimmerPath.GetPart(path, TrimmerPathKey.ProgramName) == currentSlot)
                .ToArray();

            // Nothing relevant changed, so the trimmer manager is not queried at all.
            if (trimmerPaths.Length == 0)
            {
                return;
            }

            Trimmer[] trimmers = this.trimmerManager.Value.GetTrimmers(fittingSessionId, trimmerPaths);
            Trimmer[] prescribedTrimmers = this.trimmerManager.Value.GetPrescribedTrimmers(fittingSessionId, trimmerPaths);

            // The factory-built controls re-initialize themselves. BeamFormerPattern and the
            // noise-management toggle are not touched here.
            this.NoiseReductionComplex.Initialize();
            this.NoiseReductionSimple.Initialize();
            this.NoiseReductionTransition.Initialize();

            // Unlike InitializeNoiseSuppression, the existing group objects are updated in place
            // rather than replaced. If a group's trimmer is absent from the changed set,
            // UpdateData leaves that group as it is.
            this.UpdateData(this.DynamicTargetLossCompensation, trimmers, prescribedTrimmers, this.dynamicTargetLossCompensationCreationData);
            this.UpdateData(this.OmniDirectionalityPatterns, trimmers, prescribedTrimmers, this.omniDirectionalityPatternsCreationData);
        }

        protected virtual void InitializeCreationData()
        {
            // Both groups share the same label prefix and undo format. ContextName and the other
            // optional settings keep their defaults here.
            this.dynamicTargetLossCompensationCreationData = new HierarchicalCreationData("DynamicTargetLossCompensation", this.LabelKeyPrefix, this.UndoRedoIdFormat);

            this.omniDirectionalityPatternsCreationData = new HierarchicalCreationData("OmniDirectionalityPatterns", this.LabelKeyPrefix, this.UndoRedoIdFormat);
        }

        protected virtual void InitializeNoiseSuppression()
        {
            string sessionId = this.ActiveFittingSessionId;
            // Trimmers are queried for the active program, while availability below is read for
            // Program1.
            string path = NoiseSuppressionTrimmerHelper.CreateTrimmerPath(this.programManager.Value.GetActiveProgram(sessionId));
            // Lists every trimmer under the active program's noise-suppression path and keeps only
            // the names in TrimmerNames before fetching current and prescribed values.
            string[] trimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, path)
                .Where(trimmerPath => TrimmerNames.Contains(TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.Name)))
                .ToArray();
            Trimmer[] prescribedTrimmers = this.trimmerManager.Value.GetPrescribedTrimmers(sessionId, trimmerPaths);
            Trimmer[] trimmers = this.trimmerManager.Value.GetTrimmers(sessionId, trimmerPaths);

            this.NoiseReductionSimple.Initialize();
            this.NoiseReductionComplex.Initialize();
            this.NoiseReductionTransition.Initialize();
            // Replaces both group objects, raising property changes for the view. Passing false
            // leaves every item's DescriptionKey null, so the items get no tooltips.
            this.DynamicTargetLossCompensation = this.CreateHierarchicalData(trimmers, prescribedTrimmers, this.dynamicTargetLossCompensationCreationData, false);
            this.OmniDirectionalityPatterns = this.CreateHierarchicalData(trimmers, prescribedTrimmers, this.omniDirectionalityPatternsCreationData, false);
            // A binaural selection shows "Both"; otherwise the first available side's name is
            // shown.
            this.Side = this.selectionSupport.Value.IsBinaural ? "Both" : this.selectionSupport.Value.AvailableSides.First().ToString();
            this.PhoneProgramSide = this.GetPhoneProgramSide(sessionId);
            // Depends on PhoneProgramSide, so it must run after it.
            this.IsPhoneProgramNoticeVisible = this.GetPhoneProgramNoticeVisibility(this.PhoneProgramSide);
            this.BeamFormerPattern.Initialize();
            this.noiseManagementToggle.Initialize();
            this.IsAvailable = this.programInfoProvider.Value.IsMicrophoneAvailableInProgram(sessionId, ProgramSlot.Program1, true);
        }

        private void InitializeInstruments()
        {
            this.instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(this.ActiveFittingSessionId);

            // Null sides are skipped by both checks. For example, left single and right empty
            // gives true; left single and right dual gives false; no instruments at all gives
            // false.
            bool isSingle = this.instruments.SidesWhere(x => x != null && BusinessLogic.HipcConfigurationExtensions.Microphone(x.InstrumentId) == "HIPC.Microphone.Single").Any();
            bool isDual = this.instruments.SidesWhere(x => x != null && BusinessLogic.HipcConfigurationExtensions.Microphone(x.InstrumentId) == "HIPC.Microphone.Dual").Any();

            this.HasSingleMicHearingInstrumentsOnly = isSingle && !isDual;
        }

        /// <summary>
        /// Builds one option group from the trimmer named in creationData. If that trimmer is
        /// absent, it returns a placeholder that is disabled and unavailable, with no items and no
        /// Id.
        /// </summary>
        private ExtendedHierarchicalUIData CreateHierarchicalData(
            Trimmer[] trimmers,
            Trimmer[] prescribedTrimmers,
            HierarchicalCreationData creationData,
            bool createItemsTooltip = true)
        {
            Trimmer trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, creationData.TrimmerName);

            if (trimmer == null)
            {
                return new ExtendedHierarchicalUIData
                {
                    IsEnabled = false,
                    IsAvailable = false
                };
            }

            Trimmer prescribedTrimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(prescribedTrimmers, creationData.TrimmerName);

            var trimmerData = new ExtendedHierarchicalUIData
            {
                Id = creationData.TrimmerName,
                LabelKey = $"{creationData.LabelKeyPrefix}.{creationData.TrimmerName}.Label"
            };

            // The group-level description key is set only when there is more than one option to
            // choose between.
            string[] possibleValues = this.GetSortedTrimmerValues(trimmer, creationData);
            if (possibleValues.Length > 1)
            {
                trimmerData.DescriptionKey = $"{creationData.LabelKeyPrefix}.{creationData.TrimmerName}.Description";
            }

            foreach (string possibleValue in possibleValues)
            {
                // With the default prefix, "OmniDirectionalityPatterns" and value "X", id is
                // "OmniDirectionalityPatterns.X" and descriptionKey is
                // "String.NoiseSuppression.OmniDirectionalityPatterns.X.Description". The label
                // key comes from the noise-suppression support service.
                string id = string.Format(CultureInfo.InvariantCulture, TrimmerValueIdFormat, creationData.TrimmerName, possibleValue);
                string labelKey = this.noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(creationData.LabelKeyPrefix, id, "Label");
                string descriptionKey = $"{creationData.LabelKeyPrefix}.{id}.Description";

                // The match is by string value, not by position. ".LastItem" is added when Gen71
                // is off or there is only one value, and also when the description key lacks
                // "NoiseReductionAttenuationIn", the selected instrument is older than generation
                // 7, or there is only one value. A single-value list therefore always gets it.
                if (creationData.UseDifferentResourceKeysForLastItem && possibleValue == possibleValues.Last())
                {
                    if (!this.IsFeatureEnabled(FeatureName.Gen71) || possibleValues.Length == 1)
                    {
                        if (!descriptionKey.Contains("NoiseReductionAttenuationIn") || !this.selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)) || possibleValues.Length == 1)
                        {
                            labelKey += ".LastItem";
                        }
                    }
                }

                // The closure captures this trimmer's path and the sorted values array. Those are
                // what ChangeTrimmer later receives when the item is clicked.
                var command = new UICommand(() => this.ChangeTrimmer(trimmer.Path, possibleValue, creationData.UndoRedoIdFormat, possibleValues))
                {
                    Id = id,
                    LabelKey = labelKey,
                    DescriptionKey = createItemsTooltip ? descriptionKey : null,
                    IsPreferred = prescribedTrimmer != null && possibleValues.Length > 1 && possibleValue == prescribedTrimmer.Value,
                    GraphicKey = creationData.GraphicKeyBuilder?.Invoke(id)
                };

                trimmerData.Items.Add(command);
            }

            // Sets enabled state and the checked item. The item ids were just built from the same
            // sorted values, so UpdateData keeps them as long as sorting returns the same order
            // again.
            this.UpdateData(trimmerData, trimmer, prescribedTrimmer, creationData);

            return trimmerData;
        }

        private string[] GetSortedTrimmerValues(Trimmer trimmer, HierarchicalCreationData creationData)
        {
            // Writes back into the shared creation data, so later calls reuse the trimmer name as
            // the sorting context.
            if (string.IsNullOrEmpty(creationData.ContextName))
            {
                creationData.ContextName = creationData.TrimmerName;
            }

            // Display strings are looked up under ".FromGen7.Label" for instruments of generation
            // 7 or later, and under ".Label" otherwise. These strings are passed to the sorting
            // service along with the raw values.
            string stringVersion = this.selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)) ? ".FromGen7.Label" : ".Label";
            return this.sortingService.Value.Sort($"NoiseSuppression.{creationData.ContextName}", trimmer.PossibleValues, possibleValue => possibleValue, possibleValue => (creationData.LabelKeyPrefix + "." + creationData.TrimmerName + "." + possibleValue + stringVersion).GetString(), false).ToArray();
        }

        /// <summary>
        /// Calls Refresh on each command in the order given; with no arguments it does nothing.
        /// </summary>
        private static void RefreshCommands(params UICommand[] commands)
        {
            foreach (UICommand command in commands)
            {
                command.Refresh();
            }
        }

        /// <summary>
        /// Looks up the group's trimmer and its prescribed counterpart by name. If the current
        /// trimmer is missing, the group is not touched at all.
        /// </summary>
        private void UpdateData(HierarchicalUIData hierarchicalData, Trimmer[] trimmers, Trimmer[] prescribedTrimmers, HierarchicalCreationData creationData)
        {
            Trimmer trimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(trimmers, creationData.TrimmerName);

            if (trimmer == null)
            {
                return;
            }

            Trimmer prescribedTrimmer = NoiseSuppressionTrimmerHelper.TryGetTrimmer(prescribedTrimmers, creationData.TrimmerName);

            this.UpdateData(hierarchicalData, trimmer, prescribedTrimmer, creationData);
        }

        private void UpdateData(HierarchicalUIData hierarchicalData, Trimmer trimmer, Trimmer prescribedTrimmer, HierarchicalCreationData creationData)
        {
            // Id of the item that should be checked, built the same way as the item ids.
            string trimmerValueId = string.Format(CultureInfo.InvariantCulture, TrimmerValueIdFormat, creationData.TrimmerName, trimmer.Value);

            // A read-only trimmer disables the whole group.
            hierarchicalData.IsEnabled = !trimmer.IsReadOnly;

            string[] possibleValues = this.GetSortedTrimmerValues(trimmer, creationData);

            // Items are rebuilt only when their ids differ in content or order from the freshly
            // sorted values. Rebuilt items get the plain "{prefix}.{id}.Label" key and no
            // description key.
            if (!hierarchicalData.Items.Select(item => item.Id).SequenceEqual(possibleValues.Select(possibleValue => string.Format(CultureInfo.InvariantCulture, TrimmerValueIdFormat, creationData.TrimmerName, possibleValue))))
            {
                hierarchicalData.Items.Clear();

                foreach (string possibleValue in possibleValues)
                {
                    string id = string.Format(CultureInfo.InvariantCulture, TrimmerValueIdFormat, creationData.TrimmerName, possibleValue);

                    var command = new UICommand(() => this.ChangeTrimmer(trimmer.Path, possibleValue, creationData.UndoRedoIdFormat, possibleValues))
                    {
                        Id = id,
                        LabelKey = $"{creationData.LabelKeyPrefix}.{id}.Label",
                        IsPreferred = prescribedTrimmer != null && possibleValues.Length > 1 && possibleValue == prescribedTrimmer.Value,
                        GraphicKey = creationData.GraphicKeyBuilder?.Invoke(id)
                    };

                    hierarchicalData.Items.Add(command);
                }
            }

            // Exactly the item whose id equals the current value's id is checked. If none matches,
            // every item is unchecked and SelectedItem keeps its previous value.
            foreach (UICommand command in hierarchicalData.Items.Cast<UICommand>())
            {
                if (command.Id == trimmerValueId)
                {
                    command.IsChecked = true;
                    hierarchicalData.SelectedItem = command;
                }
                else
                {
                    command.IsChecked = false;
                }
            }

            hierarchicalData.Refresh();
        }

        private bool HasTrimmerChanged(string path, string newValue)
        {
            // Compares the trimmer's stored value with the requested one; Single throws if the
            // lookup returns more than one trimmer.
            return this.trimmerManager.Value.GetTrimmers(this.ActiveFittingSessionId, new[] { path })?.Single()?.Value != newValue;
        }

        /// <summary>
        /// Public entry point used by every option command, with the values it captured when the
        /// item was built.
        /// </summary>
        public void ChangeTrimmer(string path, string newValue, string undoRedoIdFormat, string[] possibleValues)
        {
            if (!this.HasTrimmerChanged(path, newValue))
            {
                return;
            }

            string sessionId = this.ActiveFittingSessionId;

            string trimmerName = TrimmerPath.GetPart(path, TrimmerPathKey.Name);

            string actionNameId = string.Format(CultureInfo.InvariantCulture, undoRedoIdFormat, trimmerName, newValue);
            // Only a format containing "AdvancedNext" can match, which the default
            // UndoRedoIdFormat never produces. For generation 7 or later, the matching id is
            // redirected to a ".FromGen7" text key.
            if (this.selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
            {
                if (actionNameId.Contains("String.UndoRedo.NoiseSuppression.AdvancedNext.BeamFormerAndNoiseReductionTransition"))
                {
                    actionNameId = actionNameId.Replace("BeamFormerAndNoiseReductionTransition", "BeamFormerAndNoiseReductionTransition.FromGen7");
                }
            }

            // The undo action's name is built from the id and the sides it affects. The undo
            // action is created before ModifyTrimmer is called.
            StrictSide[] affectedSides = this.GetAffectedSides(trimmerName);
            string actionName = UndoRedoActionHelper.GetUndoRedoActionName(actionNameId, affectedSides);

            this.undoRedoManager.Value.CreateUndoAction(sessionId, actionName);

            // The full list of possible values is sent along with the chosen value.
            this.trimmerManager.Value.ModifyTrimmer(sessionId, new[] { new Trimmer { Path = path, Value = newValue, PossibleValues = possibleValues } });
        }

        private StrictSide[] GetAffectedSides(string trimmerName)
        {
            // DynamicTargetLossCompensation applies to every available side; every other trimmer
            // applies only to sides whose instrument has a dual microphone.
            if (trimmerName == "DynamicTargetLossCompensation")
            {
                return this.selectionSupport.Value.AvailableSides.ToArray();
            }

            return this.selectionSupport.Value.AvailableSides.Where(this.SupportsMce).ToArray();
        }

        private bool SupportsMce(StrictSide side)
        {
            // For example, with a dual-microphone left instrument and a single-microphone right
            // one, only Left is returned for those trimmers.
            return BusinessLogic.HipcConfigurationExtensions.Microphone(this.instruments.Value(side).InstrumentId) == "HIPC.Microphone.Dual";
        }

        private string GetPhoneProgramSide(string sessionId)
        {
            var phoneProgramSides = new Sideable<ProgramTemplate>();

            ProgramSlot activeProgramSlot = this.programManager.Value.GetActiveProgram(sessionId);
            Sideable<InstrumentPrograms> programConfiguration = this.programManager.Value.GetCurrentConfiguration(sessionId);

            // For each side that has programs, it checks the program in the active slot's index;
            // sides with an empty program list are skipped.
            programConfiguration.StrictSides().ForEach(side =>
            {
                SlotConfiguration[] programs = programConfiguration.Value(side).Programs;

                if (!programs.Any())
                {
                    return;
                }

                ProgramTemplate program = programs[activeProgramSlot.ToProgramIndex()].ProgramValue;

                if (this.programInfoProvider.Value.IsManualPhone(program))
                {
                    phoneProgramSides.Assign(side, program);
                }
            });

            // Returns "Both" when both sides hold a manual phone program, the single side's name
            // when only one does, and "None" otherwise.
            if (phoneProgramSides.HasBoth())
            {
                return "Both";
            }

            return phoneProgramSides.StrictSides().Any() ? phoneProgramSides.StrictSides().First().ToString() : "None";
        }

        private bool GetPhoneProgramNoticeVisibility(string phoneProgramSide)
        {
            // The notice shows only when exactly one side, "Left" or "Right", holds the phone
            // program and the fitting is binaural. "Both" and "None" hide it.
            var isProgramAPhoneProgram = phoneProgramSide == "Left" || phoneProgramSide == "Right";
            var isBinaural = this.selectionSupport.Value.IsBinaural;
            return isProgramAPhoneProgram && isBinaural;
        }
    }
}
