/*
 * One source of fine-tuning data, identified by DataSourceType. It answers for given per-side
 * earpiece options rather than for a session, and offers the alias-and-index text-id lookup.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface IFineTuningAssistantDataSource
    {
        FineTuningAssistantDataSource DataSourceType { get; }

        FineTuningAssistantComplaint[] GetFineTuningData(Sideable<EarpieceOption?> earpieces);
        
        FineTuningAssistantAction GetSolutionActions(string solutionId, Sideable<EarpieceOption?> earpieces);

        bool TryGetUnavailableTextId(string trimmerSetAlias, int index, out string textId);
    }
}
