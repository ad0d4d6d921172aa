/*
 * Adds an optional message, which stays null unless a constructor or caller sets it.
 */
namespace Syrora.SoundStudio.Logging.LogEntries
{
    public abstract class BaseLogEntryWithMessage : BaseLogEntry
    {
        public string Message { get; set; }
    }
}
