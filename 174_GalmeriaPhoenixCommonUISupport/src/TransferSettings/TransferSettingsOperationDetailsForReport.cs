using System;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    /// <summary>
    /// Data class for storage necessary to re-create information from transfer settings going into report once Fitting IO in target session completes.
    /// Important: Copies of given sessions (when taking snapshots) are stored here to preserve report to be independent of future changes to source / target sessions.
    /// </summary>
    [Serializable]
    public class TransferSettingsOperationDetailsForReport
    {
        /// <summary>
        /// The ids name session copies, not the live sessions, so the report does not change when
        /// the sessions are edited later.
        /// </summary>
        public TransferSettingsOperationDetailsForReport(string sourceSessionCopyId, string targetSessionCopyId,
            DateTime transferTimeUtc)
        {
            SourceSessionCopyId = sourceSessionCopyId;
            TargetSessionCopyId = targetSessionCopyId;
            TransferTimeUtc = transferTimeUtc;
        }

        /// <summary>
        /// Copy of source session which was used for transfer.
        /// </summary>
        public string SourceSessionCopyId { get; }

        /// <summary>
        /// Session to which the transfer was sent.
        /// </summary>
        public string TargetSessionCopyId { get; }

        /// <summary>
        /// Kept in UTC and converted when read, so the displayed time follows the current local
        /// time zone.
        /// </summary>
        private DateTime TransferTimeUtc { get; }

        /// <summary>
        /// Get only and not memorize to struct alignment warning in Native Remote Fitting enterprise version (see ENT-319)
        /// </summary>
        public DateTime TransferTimeInUsersSystemsTimeZone
        {
            get
            {
                // converting from universal always works
                var localTimeZone = TimeZoneInfo.Local;
                // ConvertTimeFromUtc can throw if the value's Kind is Local. Values built from
                // DateTime.UtcNow have Kind Utc.
                return TimeZoneInfo.ConvertTimeFromUtc(TransferTimeUtc, localTimeZone);
            }
        }
    }
}
