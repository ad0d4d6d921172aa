using System;

namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// One row of the activity log table; a negative Id marks a row not stored yet.
    /// </summary>
    public class ActivityLoggingRecord
    {
        public int Id { get; set; }

        public int LogUserId { get; set; }

        public string LogUserName { get; set; }

        public int ClientId { get; set; }

        public string ClientNumber { get; set; }

        public DateTime LogDate { get; set; }

        public string Operation { get; set; }
    }
}
