/*
 * Describes one session by id, creation date and a Sideable of strings for selected instruments,
 * each kept through the base class's backing store. Equality and the hash cover those three
 * properties.
 */
using System;
using Galmeria.Phoenix.CommonUI.Core;

#nullable enable

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public class SessionSummary : NotifyPropertyChanged
    {
        public string? SessionId
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public DateTime CreationDate
        {
            get { return GetBackingValue<DateTime>(); }
            set { SetBackingValue(value); }
        }

        public Sideable<string?>? SelectedInstruments
        {
            // Nullable reference annotations do not change the runtime type, so reading with
            // Sideable<string> finds the value written as Sideable<string?>.
            get { return GetBackingValue<Sideable<string>>(); }
            set { SetBackingValue(value); }
        }

        public SessionSummary()
        {
            // Gives each new session its own Sideable, so SelectedInstruments starts non-null.
            SelectedInstruments = new Sideable<string?>();
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((SessionSummary)obj);
        }

        protected bool Equals(SessionSummary other)
        {
            // SessionId uses string ==, an ordinal value test where null equals null;
            // SelectedInstruments is compared through EqualityHelper.AreEqual rather than a direct
            // Equals call.
            return SessionId == other.SessionId 
                   && CreationDate.Equals(other.CreationDate) 
                   && EqualityHelper.AreEqual(SelectedInstruments, other.SelectedInstruments);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null SessionId seeds 0; the Sideable's own GetHashCode supplies the last term,
                // or 0 when it is null.
                var hashCode = SessionId != null ? SessionId.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ CreationDate.GetHashCode();
                hashCode = (hashCode * 397) ^ (SelectedInstruments != null ? SelectedInstruments.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
