/*
 * Persisted entry for one consent: its status, when it became known, and its last refresh attempt.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Cache
{
    public sealed class ConsentSavedData
    {
        public Guid ConsentId { get; set; }

        public ConsentStatus ConsentStatus { get; set; }

        public DateTime KnownValueAt { get; set; }

        public DateTime? LastRefreshAt { get; set; }
    }
}
