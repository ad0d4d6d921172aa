using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base of the view data of one fine-tuning assistant solution.
    /// </summary>
    public class FineTuningAssistantSolutionUIData : PhoenixLanguageAwareBase
    {
        /// <summary>
        /// The solution's priority as the assistant gives it ("Recommended" or other).
        /// </summary>
        public string Priority
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Whether the solution can be applied; a solution without commands of its own counts as enabled.
        /// </summary>
        public virtual bool IsSolutionEnabled => true;

        /// <summary>
        /// Called when the solution's list is expanded or collapsed; <paramref name="isVisible"/> tells whether the
        /// solution is shown now.
        /// </summary>
        public virtual void ItemVisibilityChanged(bool isVisible)
        {
        }
    }

    /// <summary>
    /// One entry of the solution lists: the solution data shown together (one for both sides, or one per side).
    /// </summary>
    public class FineTuningAssistantSolutionUIDataItems : NotifyPropertyChanged
    {
        public IList<FineTuningAssistantSolutionUIData> Items
        {
            get => GetBackingValue<IList<FineTuningAssistantSolutionUIData>>();
            set => SetBackingValue(value);
        }
    }

    /// <summary>
    /// A suggestion: text for each side, nothing to apply.
    /// </summary>
    public class FineTuningAssistantSuggestionSolutionUIData : FineTuningAssistantSolutionUIData
    {
        public Sideable<HierarchicalUIData> SolutionContent { get; set; }

        public bool IsSolutionCombinedWithOtherType
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
