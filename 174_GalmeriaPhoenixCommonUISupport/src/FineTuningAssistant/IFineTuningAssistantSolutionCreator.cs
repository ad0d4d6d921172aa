/*
 * Creates a solution of type T from the session, the available sides, the selected category, topic
 * and complaint, the solutions for each side, and whether the solution is combined with another
 * one. Because T is covariant, a creator of a more derived solution type can be used where this
 * interface with a base solution type is expected.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    public interface IFineTuningAssistantSolutionCreator<out T> where T : IFineTuningAssistantSolution
    {
        T Create(
            string fittingSessionId,
            StrictSide[] availableSides,
            Category selectedCategory,
            Topic selectedTopic,
            Complaint selectedComplaint,
            Sideable<Solution> solutions,
            bool isSolutionCombinedWithOtherSolution);
    }
}
