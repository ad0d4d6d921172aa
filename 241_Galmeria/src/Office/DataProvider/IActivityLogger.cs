/*
 * Reads and writes activity log records; PrepareNewLogEntry returns an entry for a client summary
 * and action text, which can then be passed to WriteLogEntry, and HasLogEntries and
 * GetNumberOfLogEntries report what is held.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Office.DataProvider
{
    public interface IActivityLogger
    {
        bool Enabled { get; set; }
        bool HasLogEntries { get; }
        int GetNumberOfLogEntries { get; }

        IEnumerable<IActivityLogEntry> LogEntries();
        IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId);

        IActivityLogEntry PrepareNewLogEntry(IClientSummary clientSummary, string action);
        IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry);
    }
}
