namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A group of UI data items shown under one header (an indicator section, a fine-tuning topic, the beeps' CROS
    /// groups); the view runs GroupExpandedCommand when the group is expanded. No part held it: written from its callers
    /// (174 TopicsAndComplaints, 179 IndicatorsViewModelBase, 180 BeepsGenieViewModel), as 172's
    /// FineTuningAssistantSolutionGroupUiData carries its command.
    /// </summary>
    public class GroupedHierarchicalUIData : HierarchicalUIData
    {
        public IUICommand GroupExpandedCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }
    }
}
