/*
 * Adds a combined-with-other-type flag and an information item to sideable fine-tuning assistant
 * data.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class FineTuningAssistantHeaderOptionsViewModel : FineTuningAssistantSideableUiData
    {
        public bool IsSolutionCombinedWithOtherType { get; set; }
        
        public UIDataItem InformationItem { get; set; }
    }
}
