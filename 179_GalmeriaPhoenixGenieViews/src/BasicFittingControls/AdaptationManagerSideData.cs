/*
 * Presents one side's adaptation manager as a step selector. Items holds one UICommand per manual
 * step value, and AlternativeItems holds one range item per gap between neighbouring steps, used
 * as progress bars. Initialize must run first, because it stores the trimmers and the callback
 * that the step commands invoke. UpdateTrimmers merges partial updates and refreshes only the
 * parts whose trimmers changed. The side is available only when it has an instrument and the
 * adaptation program is the active slot.
 */
namespace Galmeria.Phoenix.GenieViews.BasicFittingControls
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(AdaptationManagerSideData), IsSingleton = false)]
    public class AdaptationManagerSideData : ExtendedHierarchicalUIData
    {
        private const string StepLabelFormat = "String.AdaptationManager.Step.{0}.Label";

        private Action<StrictSide, Trimmer, string> onModifyManualStep;

        private AdaptationManagerTrimmers trimmers;

        private Lazy<ISelectionSupport> selectionSupport;

        private readonly StrictSide side;
        
        [ImportingConstructor]
        public AdaptationManagerSideData(StrictSide side, Lazy<ISelectionSupport> selectionSupport)
        {
            this.side = side;
            this.selectionSupport = selectionSupport;
        }

        [ImportingFactory]
        public delegate AdaptationManagerSideData Factory(StrictSide side);

        /// <summary>
        /// Dereferences the stored trimmers, so it needs Initialize to have run.
        /// AdaptationManagerData reads it to couple the other side's step.
        /// </summary>
        public Trimmer ManualStepTrimmer => this.trimmers.AdaptationManualStep;

        public void Initialize(ProgramSlot currentProgramSlot, AdaptationManagerTrimmers adaptationManagerTrimmers, Action<StrictSide, Trimmer, string> modifyManualStep)
        {
            this.trimmers = adaptationManagerTrimmers;
            this.onModifyManualStep = modifyManualStep;

            // Order matters: UpdateSteps builds Items before UpdateManualStepTrimmer selects one,
            // and it builds AlternativeItems before UpdateProgressBars fills them.
            this.UpdateSteps();
            this.UpdateManualStepTrimmer();
            this.UpdateProgressBars();

            this.UpdateAvailability(currentProgramSlot);
        }

        public void UpdateAvailability(ProgramSlot currentSlot)
        {
            this.IsAvailable = this.selectionSupport.Value.HasInstrument(this.side) && currentSlot == ProgramSlot.AdaptationProgram;
        }

        public void UpdateTrimmers(AdaptationManagerTrimmers modifiedTrimmers)
        {
            // Items are not rebuilt here, so a changed PossibleValues list adds no new commands;
            // the selection is still matched against the existing Ids.
            this.trimmers.MergeWith(modifiedTrimmers);
            if (modifiedTrimmers.AdaptationManualStep != null)
            {
                this.UpdateManualStepTrimmer();
            }

            if (modifiedTrimmers.AdaptationMode != null || modifiedTrimmers.StartStep != null || modifiedTrimmers.EndStep != null || modifiedTrimmers.Progress != null)
            {
                this.UpdateProgressBars();
            }
        }

        private void UpdateManualStepTrimmer()
        {
            var currentTrimmer = this.trimmers.AdaptationManualStep;
            if (currentTrimmer != null)
            {
                this.IsEnabled = !currentTrimmer.IsReadOnly;
                // Selects the command whose Id equals the trimmer value; this gives null when no
                // item matches.
                this.SelectedItem = this.Items.FirstOrDefault(v => v.Id == currentTrimmer.Value);
            }
            else
            {
                this.SelectedItem = null;
                this.Items.Clear();
                this.AlternativeItems.Clear();
            }
        }

        private void UpdateSteps()
        {
            this.SelectedItem = null;
            this.Items.Clear();
            this.AlternativeItems.Clear();

            if (this.trimmers.AdaptationManualStep != null)
            {
                foreach (var value in this.trimmers.AdaptationManualStep.PossibleValues)
                {
                    var labelKey = string.Format(CultureInfo.InvariantCulture, StepLabelFormat, value);
                    var trimmerValue = value;
                    // trimmerValue is a copy made for this iteration. The trimmer is read when the
                    // command runs, so it uses the latest merged ManualStep. The command can
                    // always execute.
                    var item = new UICommand(() => this.onModifyManualStep(this.side, this.trimmers.AdaptationManualStep, trimmerValue), () => true)
                    {
                        LabelKey = labelKey,
                        Id = value
                    };

                    this.Items.Add(item);
                }

                // One item per gap between steps; for example, four step values give three items.
                // An empty list gives -1, so the loop adds nothing.
                var alternativesCount = this.trimmers.AdaptationManualStep.PossibleValues.Length - 1;
                for (int i = 0; i < alternativesCount; i++)
                {
                    this.AlternativeItems.Add(new ValueUIDataItem());
                }
            }
        }

        private void UpdateProgressBars()
        {
            // Bars show values only when the mode value is "Auto".
            var isAutoMode = this.trimmers.AdaptationMode != null && this.trimmers.AdaptationMode.Value is "Auto";
            // A missing trimmer gives index 0; a value not found in its PossibleValues gives -1.
            var startIndex = this.trimmers.StartStep != null && this.trimmers.StartStep.PossibleValues != null ? Array.IndexOf(this.trimmers.StartStep.PossibleValues, this.trimmers.StartStep.Value) : 0;
            var endIndex = this.trimmers.EndStep != null && this.trimmers.EndStep.PossibleValues != null ? Array.IndexOf(this.trimmers.EndStep.PossibleValues, this.trimmers.EndStep.Value) : 0;

            var progress = this.trimmers.Progress != null ? AdaptationManagerSideData.GetFirstOrDefault(this.trimmers.Progress.Value) : 0d;

            var index = 0;
            foreach (var adaptationItem in this.AlternativeItems.Cast<ValueUIDataItem>())
            {
                // Item index i counts as active when startIndex <= i < endIndex; for example,
                // start 1 and end 3 make items 1 and 2 active.
                adaptationItem.HasValue = isAutoMode && index >= startIndex && index < endIndex;

                // Item i spans [i+1, i+2], and progress is clamped into it. For example, progress
                // 2.5 gives 2 for item 0, 2.5 for item 1 and 3 for item 2.
                double minValue = 1 + index;
                double maxValue = 1 + index + 1;
                adaptationItem.MinValue = minValue;
                adaptationItem.MaxValue = maxValue;
                adaptationItem.Value = Math.Max(Math.Min(progress, maxValue), minValue);

                index++;
            }
        }

        /// <summary>
        /// Returns the first cell of the first row, or 0 when the matrix, that row or the cell is
        /// missing.
        /// </summary>
        private static double GetFirstOrDefault(double[][] matrix)
        {
            if (matrix != null && matrix.Length > 0)
            {
                double[] row0 = matrix[0];
                if (row0 != null && row0.Length > 0)
                {
                    return row0[0];
                }
            }

            return 0.0d;
        }
    }
}
