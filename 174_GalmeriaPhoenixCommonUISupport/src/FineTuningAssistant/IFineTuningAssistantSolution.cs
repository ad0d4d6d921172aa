/*
 * Turns a solution into its UI data object through CreateSolution.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    public interface IFineTuningAssistantSolution
    {
        FineTuningAssistantSolutionUIData CreateSolution();
    }
}
