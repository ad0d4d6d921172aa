/*
 * Gives callers a view of the data accessor's activity log. Reads of the enabled flag, the entry
 * count and the entries go straight to the accessor, while writing is gated. Callers build an
 * entry with PrepareNewLogEntry, which stamps it with the active user and the current time. They
 * then pass it to WriteLogEntry, which reaches the accessor only when logging is both supported
 * and enabled.
 */
namespace Galmeria.Office.DataProvider
{
    using System;
    using System.Collections.Generic;

    internal class ActivityLogger : IActivityLogger
    {
        private readonly IDataAccessor dataAccessor;

        public ActivityLogger(IDataAccessor dataAccessor)
        {
            this.dataAccessor = dataAccessor;
        }

        /// <summary>
        /// Reads and writes the accessor's flag directly. Turning it on does not make writes happen
        /// unless the accessor also reports logging as supported.
        /// </summary>
        public bool Enabled
        {
            get { return dataAccessor.IsActivityLoggingEnabled; }
            set { dataAccessor.IsActivityLoggingEnabled = value; }
        }

        public bool HasLogEntries
        {
            get { return this.GetNumberOfLogEntries > 0; }
        }

        public int GetNumberOfLogEntries
        {
            get { return dataAccessor.GetNumberOfLogEntries; }
        }

        public IEnumerable<IActivityLogEntry> LogEntries()
        {
            return dataAccessor.LogEntries();
        }

        public IEnumerable<IActivityLogEntry> LogEntries(IClientId clientId)
        {
            return dataAccessor.LogEntries(clientId);
        }

        /// <summary>
        /// Builds the entry in memory without writing it. Client id and number are filled in only
        /// when the summary and its ClientId are non-null, so a null summary yields an entry with
        /// no client.
        /// </summary>
        public IActivityLogEntry PrepareNewLogEntry(IClientSummary clientSummary, string action)
        {
            ActivityLogEntry result = new ActivityLogEntry(action, dataAccessor.ConnectionHandle)
                                          {
                                              UserId = this.dataAccessor.ActiveUser.UserId,
                                              UserName = this.dataAccessor.ActiveUser.Name,
                                              CreationDate = DateTime.Now
                                          };
            if (clientSummary?.ClientId != null)
            {
                result.ClientId = clientSummary.ClientId;
                result.ClientNumber = clientSummary.ClientNumber;
            }
            return result;
        }

        public IActivityLogEntry WriteLogEntry(IActivityLogEntry logEntry)
        {
            // Stays null when logging is unavailable, so the caller receives null instead of a
            // written entry.
            IActivityLogEntry writtenLogEntry = null;
            if (this.IsLoggingAvailable)
            {
                writtenLogEntry = this.dataAccessor.WriteLogEntry(logEntry);
            }
            return writtenLogEntry;
        }

        private bool IsLoggingAvailable
        {
            get { return dataAccessor.IsActivityLoggingSupported && dataAccessor.IsActivityLoggingEnabled; }
        }
    }
}
