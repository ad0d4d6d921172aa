using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// One activity log entry; a negative Id marks an entry that is not stored yet.
    /// </summary>
    public class ActivityLogEntry : IActivityLogEntry
    {
        public ActivityLogEntry(string action, ConnectionHandle connectionHandle)
        {
            Action = action;
            ConnectionHandle = connectionHandle;
            Id = -1;
        }

        public ConnectionHandle ConnectionHandle { get; private set; }

        public string Action { get; set; }

        public int Id { get; set; }

        public bool IsNew { get { return Id < 0; } }

        public DateTime CreationDate { get; set; }

        public IClientId ClientId { get; set; }

        public string ClientNumber { get; set; }

        public IUserId UserId { get; set; }

        public string UserName { get; set; }
    }
}
