/*
 * Declares an internal contract with one method that takes session data and returns a boolean.
 */
namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    internal interface ITrimmerGridAlignment
    {
        bool ConvertGeneration5ToSpeechKneepoints(SessionData sessionData);
    }
}
