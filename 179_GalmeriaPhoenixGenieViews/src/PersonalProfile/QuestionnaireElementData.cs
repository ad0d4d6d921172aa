using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    /// <summary>A questionnaire element as the personal profile shows it: its questions, sub-elements and sound commands.</summary>
    public class QuestionnaireElementData : UIDataItem
    {
        public string Key { get; set; }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>The first element of the questionnaire is its header.</summary>
        public bool IsHeaderItem
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public UICommand PlayCommand { get; set; }

        public UICommand PauseCommand { get; set; }

        public UICollection<QuestionnaireElementData> SubElements { get; } = new UICollection<QuestionnaireElementData>();

        public UICollection<QuestionnaireQuestionData> Questions { get; } = new UICollection<QuestionnaireQuestionData>();
    }

    /// <summary>A question with its answers as items; the selected answer is the selected item.</summary>
    public class QuestionnaireQuestionData : HierarchicalUIData
    {
        public bool MultiSelect { get; set; }
    }

    /// <summary>An answer of a question: its answer command and sound commands.</summary>
    public class AnswerElementData : UIDataItem
    {
        public UICommand AnswerCommand { get; set; }

        public UICommand PlayCommand { get; set; }

        public UICommand PauseCommand { get; set; }
    }
}
