using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    /// <summary>
    /// Fine tuning assistant usage logging implementation.
    /// This class logs events concerned with the fine tuning assistant.
    /// </summary>
    [Export(typeof(IFineTuningAssistantUsageLogging), IsSingleton = false)]
    public class FineTuningAssistantUsageLogging : IFineTuningAssistantUsageLogging
    {
        /// <summary>
        /// A lazy <see cref="IUsageLoggingCommon"/>.
        /// </summary>
        public Lazy<IUsageLoggingCommon> UsageLogger { get; }

        /// <summary>
        /// Value indicating is UsageLoggingCommon disabled
        /// </summary>
        public bool SuppressUsageLogging { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="FineTuningAssistantUsageLogging"/>.
        /// </summary>
        /// <param name="usageLogger">Usage logger to log usage logging events.</param>
        [ImportingConstructor]
        public FineTuningAssistantUsageLogging(Lazy<IUsageLoggingCommon> usageLogger)
        {
            // The common logger is only resolved on the first event that is not suppressed.
            UsageLogger = usageLogger;
        }

        /// <summary>
        /// Logs a FineTuningAssistant item selection event.
        /// </summary>
        /// <param name="fineTuningAssistantPath">Fine tuning assistant path.</param>
        public void LogFineTuningAssistantItemSelectionEvent(FineTuningAssistantPath fineTuningAssistantPath)
        {
            // While suppressed, events are dropped and never queued, so nothing is logged later
            // for them.
            if (!SuppressUsageLogging)
            {
                UsageLogger.Value.LogFineTuningAssistantItemSelected(fineTuningAssistantPath);
            }
        }
    }
}
