/*
 * Base view model for an aided AutoFit measurement step. It keeps a set of checkable input-level
 * commands in step with the selected input levels stored in the AutoFit data manager.
 * CreateInputLevelCommands builds the commands from the levels that Core reports for the current
 * session, and reads each checked state from the stored selection. Toggling a level writes the
 * whole checked set back. Activation re-reads the checks from the store, deactivation saves them
 * again, and starting a measurement passes the selected levels to the preference manager as
 * doubles. Each level number is stored in the command Id as "{prefix}.InputLevel.{n}" and parsed
 * back out of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.GenieViews.RemSettings;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    using FrequencyLowering = Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // the REM feature (not the namespace GenieViews.FrequencyLowering)
    public abstract class AutoFitAidedStepViewModelBase : AutoFitAidedUnaidedStepViewModelBase
    {
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory;
        private readonly AntiFeedbackSystem.Factory antiFeedbackSystemFactory;
        private readonly FrequencyLowering.Factory frequencyLoweringFactory;
        private readonly AdaptationManager.Factory adaptationManagerFactory;

        protected abstract AidedMeasurementCore Core { get; }
        public UICollection<UICommand> InputLevels { get; } = new UICommandCollection();
        protected Lazy<IAutoFitDataManager> AutoFitDataManager { get; }

        protected abstract string InputLevelCommandIdPrefix { get; }

        protected AutoFitAidedStepViewModelBase(Lazy<IAutoFitDataManager> autoFitDataManager,
            Lazy<IAutoFitPreferenceManager> preferenceManager,
            Lazy<ISortingService> sortingService,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IMuteSupport> muteSupport,
            IViewModelSupport viewModelSupport,
            NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory,
            AntiFeedbackSystem.Factory antiFeedbackSystemFactory,
            FrequencyLowering.Factory frequencyLoweringFactory,
            AdaptationManager.Factory adaptationManagerFactory,
            Lazy<IAutoFitStepNumberResolver> stepNumberResolver,
            AutoFitStep stepId) : base(autoFitDataManager, temporarySessionManager, fittingSupport, selectionSupport, muteSupport, viewModelSupport, stepNumberResolver, stepId)
        {
            this.AutoFitDataManager = autoFitDataManager;
            this.preferenceManager = preferenceManager;
            this.sortingService = sortingService;
            this.noiseSuppressionTrimmerFactory = noiseSuppressionTrimmerFactory;
            this.antiFeedbackSystemFactory = antiFeedbackSystemFactory;
            this.frequencyLoweringFactory = frequencyLoweringFactory;
            this.adaptationManagerFactory = adaptationManagerFactory;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Refresh comes from the measurement base: it refreshes all commands while a
            // measurement runs and otherwise calls HandleButtons.
            Refresh();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Re-reads the checked states so that the checkboxes show whatever selection the data
            // manager holds at activation.
            CheckSelectedInputLevels();
        }

        protected void CheckSelectedInputLevels()
        {
            foreach (var inputLevelCommand in InputLevels)
            {
                inputLevelCommand.IsChecked = IsInputLevelChecked(inputLevelCommand.Id);
            }
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            // Saves the current checked set when leaving the step, in addition to the save on each
            // toggle.
            AutoFitDataManager.Value.SetSelectedInputLevels(SelectedInputLevels);
        }

        protected override void OnMeasurementStarted()
        {
            base.OnMeasurementStarted();

            // Converts the int levels to double, because the graph selector preference takes a
            // double array.
            var selectedInputLevels = SelectedInputLevels.Select(x => (double)x);
            preferenceManager.Value.SetGraphSelectorInputLevels(selectedInputLevels.ToArray());
        }

        protected void CreateInputLevelCommands()
        {
            var commands = new UICollection<UICommand>();

            // Optional levels can be toggled only while no measurement is running.
            Func<bool> canExecute = () => !IsMeasuring;
            Func<bool> disabled = () => false;

            foreach (var inputLevel in Core.GetInputLevels(FittingSupport.Value.SessionId))
            {
                // Mandatory levels get a canExecute that is always false, so their checked state
                // can't be changed through the command.
                var inputLevelCanExecute = Core.IsInputLevelMandatory(inputLevel) ? disabled : canExecute;
                var id = GetInputLevelCommandId(inputLevel);

                // The execute action doesn't flip IsChecked itself and ignores which level it
                // belongs to. It saves the checked states of all commands as they are at that
                // moment.
                commands.Add(new UICommand(() => ExecuteToggleInputLevel(), inputLevelCanExecute)
                {
                    Id = id,
                    LabelKey = $"String.AutoFit.{InputLevelCommandIdPrefix}.InputLevel{inputLevel}.Label",
                    IsChecked = IsInputLevelChecked(id)
                });
            }

            // Replaces the contents of the existing collection. The InputLevels instance itself is
            // get-only and never swapped.
            InputLevels.Reset(commands);
        }

        /// <summary>
        /// With prefix "Aided" and level 65, the Id is "Aided.InputLevel.65".
        /// </summary>
        protected string GetInputLevelCommandId(int inputLevel)
        {
            return $"{InputLevelCommandIdPrefix}.InputLevel.{inputLevel}";
        }

        /// <summary>
        /// Splitting "Aided.InputLevel.65" on ".InputLevel." gives ["Aided", "65"], so element [1]
        /// parses to 65. The query is lazy and reads IsChecked again on each enumeration.
        /// </summary>
        protected IEnumerable<int> SelectedInputLevels
        {
            get
            {
                return InputLevels
                    .Where(x => x.IsChecked)
                    .Select(x => int.Parse(x.Id.Split(new string[] { ".InputLevel." }, StringSplitOptions.RemoveEmptyEntries)[1]));
            }
        }

        /// <summary>
        /// Each read builds seven new feature objects and initializes every one of them. It then
        /// sorts them by Id under the "AutoFitReportRemFeatures" key and keeps only those that are
        /// available. Unavailable features are therefore initialized as well before they are
        /// dropped.
        /// </summary>
        protected IEnumerable<TrimmerBasedHierarchicalUIData> RemFeatures
        {
            get
            {
                var remFeatures = new TrimmerBasedHierarchicalUIData[]
                {
                    noiseSuppressionTrimmerFactory("RemNoiseManagement"),
                    noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInSimple"),
                    noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInComplex"),
                    noiseSuppressionTrimmerFactory("RemBeamFormerPattern"),
                    antiFeedbackSystemFactory.Invoke(),
                    frequencyLoweringFactory.Invoke(),
                    adaptationManagerFactory.Invoke()
                };

                remFeatures.ForEach(feature => feature.Initialize());

                return sortingService.Value.Sort("AutoFitReportRemFeatures", remFeatures, feature => feature.Id).Where(c => c.IsAvailable).ToArray();
            }
        }

        public bool IsEnabled
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        protected override void RefreshAllCommands()
        {
            // False only for an inactive step while a measurement runs. For example,
            // IsActive=false and IsMeasuring=true give false, and any other combination gives
            // true.
            IsEnabled = IsActive || !IsMeasuring;

            // Each command is refreshed so that its canExecute, which depends on IsMeasuring, is
            // evaluated again.
            InputLevels.ForEach(inputLevel => inputLevel.Refresh());

            // IsMeasuring is computed from command state rather than stored, so its change has to
            // be announced by hand.
            this.RaisePropertyChanged(nameof(IsMeasuring));
        }

        private void ExecuteToggleInputLevel()
        {
            SetSelectedInputLevels();
        }

        private void SetSelectedInputLevels()
        {
            AutoFitDataManager.Value.SetSelectedInputLevels(SelectedInputLevels);
        }

        /// <summary>
        /// Parses the level number out of the Id the same way SelectedInputLevels does, then looks
        /// it up in the stored selection.
        /// </summary>
        private bool IsInputLevelChecked(string inputLevelCommandId)
        {
            return AutoFitDataManager.Value.Data.SelectedInputLevels
                .Contains(int.Parse(inputLevelCommandId.Split(new string[] { ".InputLevel." }, StringSplitOptions.RemoveEmptyEntries)[1]));
        }
    }
}
