namespace Galmeria.Phoenix.CommonUI
{
    using System;

    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// The class for a matrix solution
    /// </summary>
    public class FineTuningAssistantMatrixSolutionUIData : FineTuningAssistantSideableUiData
    {
        /// <summary>
        /// Gets or sets a value indicating whether the solution is combined with another solution type.
        /// </summary>
        public bool IsSolutionCombinedWithOtherType
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the information item.
        /// </summary>
        public SideableHeaderedMatrixData InfoCommand
        {
            // Despite its name, this holds matrix data and not a command.
            get => GetBackingValue<SideableHeaderedMatrixData>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the high frequency cut off warning label key.
        /// </summary>
        [LanguageChangeAware]
        public string HighFrequencyCutOffWarningLabelKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Called when additional action should be taken by custom matrix solution UI data.
        /// </summary>
        /// <param name="isVisible">Whether the item becomes visible.</param>
        public override void ItemVisibilityChanged(bool isVisible)
        {
            // With no delegate set, visibility changes are ignored.
            this.ItemVisibilityChange?.Invoke(isVisible);
        }

        /// <summary>
        /// Gets or sets the item visibility change delegate.
        /// </summary>
        public Action<bool> ItemVisibilityChange
        {
            // The delegate is held in bindable backing storage, so replacing it raises change
            // notification.
            get => GetBackingValue<Action<bool>>();
            set => SetBackingValue(value);
        }
    }
}
