/*
 * Resolves a session's trimmer locator sets, which ValidatorFactory turns into per-side
 * validators.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal interface ITrimmerLocatorService
    {
        TrimmerLocators ResolveTrimmerLocators(SessionData sessionData);

        string GetConfigurationModel();
    }
}
