/*
 * Session-level access to complaints, to a solution's action, and to unavailable-solution text
 * ids. Each call takes a data source that defaults to FineTuningAssistantDataSource.Default, and
 * the text-id lookup uses the Try pattern.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface IFineTuningAssistantDataAccessor
    {
        FineTuningAssistantComplaint[] GetFineTuningData(SessionData sessionData, FineTuningAssistantDataSource dataSource = FineTuningAssistantDataSource.Default);

        FineTuningAssistantAction GetSolutionAction(string solutionId, SessionData sessionData, FineTuningAssistantDataSource dataSource = FineTuningAssistantDataSource.Default);

        bool TryGetUnavailableTextId(string trimmerSetAlias, int index, out string textId, FineTuningAssistantDataSource source = FineTuningAssistantDataSource.Default);
    }
}
