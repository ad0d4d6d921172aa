/*
 * Holds UI state for a solution that can be applied to both sides or to one side, with per-side
 * content and one command for each choice; the solution counts as enabled when any of those
 * commands can run.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class FineTuningAssistantSideableUiData : FineTuningAssistantSolutionUIData
    {
        #region Properties

        public Sideable<HierarchicalUIData> SolutionContent { get; set; }

        public IUICommand ApplyBothSidesCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public IUICommand ApplyLeftSideCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        public IUICommand ApplyRightSideCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }


        #endregion
        #region Overrides of FineTuningAssistantSolutionUIData

        public override bool IsSolutionEnabled
        {
            // The commands are checked in order and the check stops at the first true; a null
            // command counts as unavailable, so with no commands set this yields false.
            get => ApplyBothSidesCommand?.CanExecute(null) == true
                   || ApplyLeftSideCommand?.CanExecute(null) == true
                   || ApplyRightSideCommand?.CanExecute(null) == true;
        }


        #endregion
    }
}
