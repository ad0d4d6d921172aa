namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A trimmer-range solution of the fine-tuning assistant: the solution's header with one child item per trimmer line, each
    /// telling whether its trimmer can move and, if so, the current and end values (no part held it; 174's
    /// TrimmerRangeViewModelFactoryBase builds it).
    /// </summary>
    public class FineTuningAssistantTrimmerRangeData : HierarchicalUIData
    {
        /// <summary>
        /// The trimmer cannot be adjusted on any side that has an instrument.
        /// </summary>
        public bool IsNotAdjustable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The trimmer has reached the end of its range: the limit is shown instead of the values.
        /// </summary>
        public bool IsLimitReached
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The current and end values are shown.
        /// </summary>
        public bool ShowSolutionValues
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Resource key of the trimmer's current value.
        /// </summary>
        public string CurrentValueKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Resource key of the value the solution moves the trimmer to.
        /// </summary>
        public string EndValueKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Resource key of the trimmer's tool tip.
        /// </summary>
        public string ToolTipKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The information lines of the solution's trimmers.
        /// </summary>
        public UICollection<UIDataItem> InformationItems { get; } = new UICollection<UIDataItem>();
    }
}
