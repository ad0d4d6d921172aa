/*
 * Groups the fine-tuning solutions shown to the user into a recommended list and an additional
 * expandable group, plus a flag marking updated content; each property raises change notification
 * through the base class when set.
 */
using System.Collections.ObjectModel;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public class FineTuningAssistantSolutions : NotifyPropertyChanged
    {
        #region Properties

        public FineTuningAssistantSolutionGroupUiData AdditionalSolutionItems
        {
            get => GetBackingValue<FineTuningAssistantSolutionGroupUiData>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Replacing the list raises a notification here; adding or removing items notifies only
        /// through the collection's own events.
        /// </summary>
        public ObservableCollection<FineTuningAssistantSolutionUIDataItems> RecommendedSolutionItems
        {
            get => GetBackingValue<ObservableCollection<FineTuningAssistantSolutionUIDataItems>>();
            set => SetBackingValue(value);
        }

        public bool IsContentUpdated
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }


        #endregion
    }
}
