/*
 * Solution that also carries the action to run when it is applied and the id of its undo text;
 * both are fixed at construction.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

internal class FineTuningAssistantSolutionWithAction : FineTuningAssistantSolution
{
    internal FineTuningAssistantSolutionWithAction(
        string earpieceOption,
        string solutionPriority,
        string solutionId,
        string description,
        string sectionId,
        FineTuningAssistantAction action,
         ParameterizedText[] parameterizedTexts,
        string undoTextId)
        : base(earpieceOption, solutionPriority, solutionId, description, sectionId, parameterizedTexts)
    {
        this.Action = action;
        this.UndoTextId = undoTextId;
    }

    internal FineTuningAssistantAction Action { get; }

    internal string UndoTextId { get; }
}
