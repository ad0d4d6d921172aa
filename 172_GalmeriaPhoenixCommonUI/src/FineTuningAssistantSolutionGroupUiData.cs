/*
 * Models one expandable group of fine-tuning solutions for the UI: a fixed item collection with a
 * selected item, commands for expanding and collapsing the group, and flags for expandability,
 * expansion, enabled state and availability. Every property except Items is kept in the base
 * class's backing-value storage, and Refresh also re-announces the expansion state.
 */
using System;
using System.ComponentModel;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public class FineTuningAssistantSolutionGroupUiData : UIDataItem, IExpandable
    {
        public override void Refresh()
        {
            base.Refresh();
            // Raised after the base refresh so bound views re-read the expansion state as well.
            RaisePropertyChanged( nameof( IsExpanded ) );
        }

        /// <summary>
        /// Created once and never replaced, so anything bound to Items keeps seeing the same
        /// collection and only its contents change.
        /// </summary>
        private readonly UICollection<FineTuningAssistantSolutionUIDataItems> subItems =
            new UICollection<FineTuningAssistantSolutionUIDataItems>();

        public FineTuningAssistantSolutionGroupUiData()
        {
            // Only this constructor marks the group available; the event-aggregator constructor
            // leaves IsAvailable unset.
            IsAvailable = true;
        }

        public FineTuningAssistantSolutionGroupUiData(Lazy<IEventAggregator> eventAggregator)
            : base(eventAggregator)
        {
        }

        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public UICollection<FineTuningAssistantSolutionUIDataItems> Items => subItems;

        public FineTuningAssistantSolutionUIDataItems SelectedItem
        {
            get => GetBackingValue<FineTuningAssistantSolutionUIDataItems>();
            set => SetBackingValue(value);
        }

        public IUICommand GroupExpandedCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        public IUICommand GroupCollapsedCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        public bool IsExpandable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsExpanded
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }


        #endregion
    }
}
