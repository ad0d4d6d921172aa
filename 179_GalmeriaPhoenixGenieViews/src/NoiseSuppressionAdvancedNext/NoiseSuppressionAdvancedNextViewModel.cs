/*
 * Extends the advanced noise suppression view model with a slider over the noise reduction
 * transition items and two environment indicator names. TransitionIndex follows the position of
 * the selected transition item. Setting it runs that item's command, while trimmer changes write
 * the backing field directly, so the slider follows without running the command again. Each
 * indicator name joins a directionality or loss compensation id, a "." and either the selected
 * noise reduction item id or a fixed Off id, chosen by the NoiseManagement toggle. The names are
 * rebuilt on Initialize, on program state changes for the active fitting session and on every
 * trimmer change.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.GenieViews.NoiseSuppression;
using Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvanced;
using Galmeria.Phoenix.GenieViews.NoiseSuppressionControls;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext
{
    [Export(typeof(NoiseSuppressionAdvancedNextViewModel), IsSingleton = false)]
    public class NoiseSuppressionAdvancedNextViewModel : NoiseSuppressionAdvancedViewModel
    {
        /// <summary>
        /// Backing field for TransitionIndex; OnTrimmerChanged writes it directly to avoid running
        /// the item command.
        /// </summary>
        private int transitionIndex;

        protected override string NRTransitionTrimmerSortingContext => "BeamFormerAndNoiseReductionTransitionReversed";

        protected override string LabelKeyPrefix => "String.NoiseSuppression.AdvancedNext";

        /// <summary>
        /// Leaves two format slots, {0} and {1}, for the base class to fill.
        /// </summary>
        protected override string UndoRedoIdFormat => "String.UndoRedo.NoiseSuppression.AdvancedNext.{0}.{1}";

        /// <summary>
        /// Gets a value indicating whether the noise reduction transition items should have tooltips
        /// </summary>
        protected override bool CreateNoiseReductionTransitionItemsTooltips => true;

        protected override bool IsNoiseSuppressionAdvancedNext => true;

        public int TransitionIndex
        {
            get => this.transitionIndex;
            set
            {
                this.transitionIndex = value;
                this.RaisePropertyChanged("TransitionIndex");

                // Out-of-range values, such as -1 from IndexOf when nothing is selected, are still
                // stored and raised but run no command. With three items, 2 runs the last item's
                // command, while 3 only updates the property.
                if (value >= 0 && value < NoiseReductionTransition.Items.Count)
                {
                    ((UICommand)(object)NoiseReductionTransition.Items[value]).Execute(null);
                }
            }
        }

        /// <summary>
        /// Highest valid slider index: Count - 1, or 0 for an empty list, so the maximum never
        /// becomes -1.
        /// </summary>
        public double TransitionMaximumIndex => NoiseReductionTransition.Items.Any() ? NoiseReductionTransition.Items.Count - 1 : 0;

        public string EasyEnvironmentIndicatorName
        {
            get => this.GetBackingValue<string>();
            set => this.SetBackingValue(value);
        }

        public string DifficultEnvironmentIndicatorName
        {
            get => this.GetBackingValue<string>();
            set => this.SetBackingValue(value);
        }

        /// <summary>
        /// UpdateIndicatorNames raises the change notification for this and
        /// IsDifficultEnvironmentEnabled, because their inputs change without a setter here.
        /// </summary>
        public bool IsEasyEnvironmentEnabled => this.NoiseReductionSimple.IsEnabled || this.OmniDirectionalityPatterns.IsEnabled;

        public bool IsDifficultEnvironmentEnabled => this.NoiseReductionComplex.IsEnabled || this.DynamicTargetLossCompensation.IsEnabled;

        /// <inheritdoc />
        [ImportingConstructor]
        public NoiseSuppressionAdvancedNextViewModel(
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
            : base(
                viewModelSupport,
                trimmerManager,
                undoRedoManager,
                programManager,
                instrumentSelectionManager,
                sortingService,
                selectionSupport,
                programInfoProvider,
                noiseSuppressionSupport,
                noiseSuppressionControlsFactory)
        {
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // Both refreshes read controls owned by the base, so they run after base.Initialize.
            base.Initialize();
            this.InitializeTransition();
            this.UpdateIndicatorNames();
        }

        /// <inheritdoc />
        public override string HelpId => "Help.18A_Fitting_MoreSoundIntelligence";

        /// <inheritdoc />
        protected override void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            base.OnProgramManagerStateChanged(e);
            // Events for other fitting sessions leave the slider and indicator names unchanged.
            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                this.InitializeTransition();
                this.UpdateIndicatorNames();
            }
        }

        /// <inheritdoc />
        protected override void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            base.OnTrimmerChanged(e);
            // Every trimmer change refreshes the indicator names, whichever trimmer changed.
            this.UpdateIndicatorNames();

            // Update the index
            var newTransitionIndex = NoiseReductionTransition.Items.IndexOf(NoiseReductionTransition.SelectedItem);
            // Raises only when the index moved. Writing the field, not the property, keeps the
            // setter from running the item command again.
            if (!this.transitionIndex.Equals(newTransitionIndex))
            {
                this.transitionIndex = newTransitionIndex;
                this.RaisePropertyChanged("TransitionIndex");
            }
        }

        /// <inheritdoc />
        protected override void OnInstrumentSettingsRequerySuggested(Application.ApplicationCore.InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Only requery events for the active fitting session rebuild the transition; the
            // indicator names are not rebuilt here.
            if (eventData?.FittingSessionId == this.ActiveFittingSessionId)
            {
                this.InitializeTransition();
            }
        }

        [LanguageChangeAware]
        private void InitializeTransition()
        {
            // With no items, nothing is updated, not even TransitionMaximumIndex.
            if (NoiseReductionTransition.Items.Any())
            {
                // Going through the TransitionIndex setter also runs the selected item's command.
                if (NoiseReductionTransition.SelectedItem != null)
                {
                    // Only update the slider if a value is selected. As the languages are changed the values may be cleared.
                    TransitionIndex = NoiseReductionTransition.Items.IndexOf(NoiseReductionTransition.SelectedItem);
                }

                // Raised whenever items exist, since the item count may have changed.
                this.RaisePropertyChanged("TransitionMaximumIndex");
            }
        }

        /// <inheritdoc />
        protected override void InitializeCreationData()
        {
            base.InitializeCreationData();
        }

        private void UpdateIndicatorNames()
        {
            // Reinitialize runs before the names are built, and the names read
            // NoiseManagement.ToggleCommand.IsChecked.
            this.NoiseManagement.Reinitialize();

            this.UpdateEasyEnvironmentIndicatorName();
            this.UpdateDifficultEnvironmentIndicatorName();
            this.RaisePropertyChanged("IsEasyEnvironmentEnabled");
            this.RaisePropertyChanged("IsDifficultEnvironmentEnabled");
        }

        private void UpdateEasyEnvironmentIndicatorName()
        {
            if (!this.IsEasyEnvironmentEnabled)
            {
                // With both controls disabled, a fixed disabled name replaces the combined one.
                this.EasyEnvironmentIndicatorName = "OmniDirectionalityPatterns.Disabled";
                return;
            }

            // Setups with only single-microphone instruments skip the directionality control and
            // use a fixed id.
            var indicatorId = this.HasSingleMicHearingInstrumentsOnly
                ? "OmniDirectionalityPatterns.PinnaOmniMediumHelp"
                : GetIndicatorId(this.OmniDirectionalityPatterns, "OmniDirectionalityPatterns.PinnaOmniHighHelp");

            // Example: multi-mic, directionality disabled, simple noise reduction enabled, noise
            // management off gives
            // "OmniDirectionalityPatterns.PinnaOmniHighHelp.NoiseReductionAttenuationInSimple.Off".
            this.EasyEnvironmentIndicatorName = GetEnvironmentIndicatorName(indicatorId, this.NoiseReductionSimple.SelectedItem.Id, "NoiseReductionAttenuationInSimple.Off");
        }

        private void UpdateDifficultEnvironmentIndicatorName()
        {
            if (!this.IsDifficultEnvironmentEnabled)
            {
                this.DifficultEnvironmentIndicatorName = "DynamicTargetLossCompensation.Disabled";
                return;
            }

            // Example: loss compensation disabled, complex noise reduction enabled, noise
            // management on with selected id S gives "DynamicTargetLossCompensation.High."
            // followed by S.
            var indicatorId = GetIndicatorId(this.DynamicTargetLossCompensation, "DynamicTargetLossCompensation.High");
            this.DifficultEnvironmentIndicatorName = GetEnvironmentIndicatorName(indicatorId, this.NoiseReductionComplex.SelectedItem.Id, "NoiseReductionAttenuationInComplex.Off");
        }

        /// <summary>
        /// Returns the fallback id for a disabled group, so SelectedItem is then not read.
        /// </summary>
        private string GetIndicatorId(HierarchicalUIData group, string disabledPrefix)
        {
            if (!group.IsEnabled)
            {
                return disabledPrefix;
            }

            return group.SelectedItem.Id;
        }

        private string GetEnvironmentIndicatorName(string indicatorId, string selectedItemId, string noiseManagementOffId)
        {
            // When noise management is unchecked, the fixed Off id replaces the selected item id.
            if (!this.NoiseManagement.ToggleCommand.IsChecked)
            {
                return indicatorId + '.' + noiseManagementOffId;
            }

            return indicatorId + '.' + selectedItemId;
        }
    }
}
