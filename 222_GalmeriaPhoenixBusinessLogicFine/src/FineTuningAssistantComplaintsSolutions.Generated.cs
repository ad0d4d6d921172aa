/*
 * Builds fine-tuning assistant complaints from a fixed table, one complaint per row. Each
 * complaint gets the same solution twice, once for the Open and once for the Vented earpiece,
 * marked Recommended and bound to the action found under the row's id. Both complaints-solutions
 * models pass their own action set to Generate, so every call makes new complaint and solution
 * objects.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

/// <summary>
/// The complaint and solution table of the fine-tuning assistant (the generator's output): each
/// complaint lists its solutions per earpiece, each solution names its action by id in
/// <see cref="FineTuningAssistantActions"/>.
/// </summary>
internal static class GeneratedComplaintsSolutionsTable
{
    private const string Open = "Open";
    private const string Vented = "Vented";
    private const string Recommended = "Recommended";

    // (complaint id, category, topic, description, section id, solution action id, solution description, undo text id)
    private static readonly (string ComplaintId, string Category, string Topic, string Description, string SectionId, string ActionId, string SolutionDescription, string UndoTextId)[] Table =
    {
        ("FTA.Loudness.TooLoud", "FTA.Category.Loudness", "FTA.Topic.Overall", "FTA.Complaint.OverallTooLoud", "1.1.1", "D27B6AB79104F884EE4B7720BA0F22D2A87752AD", "FTA.Solution.DecreaseOverallGain", "FTA.Undo.DecreaseOverallGain"),
        ("FTA.Loudness.TooSoft", "FTA.Category.Loudness", "FTA.Topic.Overall", "FTA.Complaint.OverallTooSoft", "1.2.1", "48821484FF6E38CA01BDC05BAA6EE04EB9B12D8A", "FTA.Solution.IncreaseOverallGain", "FTA.Undo.IncreaseOverallGain"),
    };

    /// <summary>
    /// Rows keep their table order in the result, and the action set is indexed once per earpiece,
    /// so twice per row.
    /// </summary>
    internal static FineTuningAssistantComplaint[] Generate(FineTuningAssistantActions actions)
    {
        return Table.Select(row =>
        {
            // The category-and-topic pair is passed as two separate arrays, and the row's section
            // id is shared by the complaint and its solutions.
            var complaint = new FineTuningAssistantComplaint(
                row.ComplaintId,
                new[] { row.Category, row.Topic },
                new[] { row.Category, row.Topic },
                row.Description,
                row.SectionId);
            // The cast to the base solution type makes the list one of
            // FineTuningAssistantSolution. With the table's two rows, the result is two complaints
            // with two solutions each, which takes four action lookups in all.
            complaint.Solutions = new[] { Open, Vented }
                .Select(earpiece => (FineTuningAssistantSolution)new FineTuningAssistantSolutionWithAction(
                    earpiece,
                    Recommended,
                    row.ActionId,
                    row.SolutionDescription,
                    row.SectionId,
                    actions[row.ActionId],
                    Array.Empty<ParameterizedText>(),
                    row.UndoTextId))
                .ToList();
            return complaint;
        }).ToArray();
    }
}

internal partial class FineTuningAssistantComplaintsSolutionsModel1
{
    private FineTuningAssistantComplaint[] GenerateComplaintsSolutions() => GeneratedComplaintsSolutionsTable.Generate(this.fineTuningAssistantActions);
}

internal partial class FineTuningAssistantComplaintsSolutionsModel2
{
    private FineTuningAssistantComplaint[] GenerateComplaintsSolutions() => GeneratedComplaintsSolutionsTable.Generate(this.fineTuningAssistantActions);
}
