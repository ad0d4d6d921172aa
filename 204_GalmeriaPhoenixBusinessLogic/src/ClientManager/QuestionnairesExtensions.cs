/*
 * Copies field values from one questionnaire object onto another while keeping the destination
 * object itself, so existing references to it see the new data.
 */
namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    internal static class QuestionnairesExtensions
    {
        public static void CopyFrom(
            this QuestionnaireElement destination,
            QuestionnaireElement source)
        {
            destination.Elements = source.Elements;
            destination.Id = source.Id;
            destination.IsEnabled = source.IsEnabled;
            destination.Key = source.Key;
            destination.Questions = source.Questions;
        }

        public static void CopyFrom(
            this Question destination,
            Question source)
        {
            // This assigns the array reference, so destination and source share one Answers array
            // afterwards, and changes to its items show in both.
            destination.Answers = source.Answers;
            destination.Id = source.Id;
            destination.Key = source.Key;
            destination.MultiSelect = source.MultiSelect;
        }

        public static void CopyFrom(
            this Answer destination,
            Answer source)
        {
            destination.Id = source.Id;
            destination.IsSelected = source.IsSelected;
            destination.Key = source.Key;
        }
    }
}
