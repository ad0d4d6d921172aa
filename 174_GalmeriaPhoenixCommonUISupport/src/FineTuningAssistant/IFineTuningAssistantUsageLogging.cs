/*
 * Logs the selection of a fine tuning assistant item for a path, and holds a settable flag that
 * suppresses usage logging.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    public interface IFineTuningAssistantUsageLogging
    {
        void LogFineTuningAssistantItemSelectionEvent(BusinessLogic.FineTuningAssistantPath fineTuningAssistantPath);

        bool SuppressUsageLogging { get; set; }
    }
}
