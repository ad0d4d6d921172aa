/*
 * Applies a fine-tuning action along a path to the given sides of a session. It also prepares an
 * action's solution information for a session.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    using global::System;

    internal interface ITrimmerServiceProxy
    {
        void ExecuteAction(FineTuningAssistantAction fineTuningAssistantAction, FineTuningAssistantPath fineTuningAssistantPath, StrictSide[] sides, SessionData sessionData);
        FineTuningAssistantAction PrepareSolutionInformation(FineTuningAssistantAction fineTuningAssistantAction, SessionData sessionData);
    }
}
