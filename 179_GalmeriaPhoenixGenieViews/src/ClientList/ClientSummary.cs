/*
 * Identifies one client by id, number, first and last name and birthdate, and carries that
 * client's latest SessionSummary. Values are kept through the base class's GetBackingValue and
 * SetBackingValue. Equality and hashing are by value over all six properties, with the session
 * compared and hashed through SessionSummary's own overrides.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI.Core;

#nullable enable
namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public class ClientSummary : NotifyPropertyChanged
    {
        public OfficeClientId ClientId
        {
            get { return GetBackingValue<OfficeClientId>(); }
            set { SetBackingValue(value); }
        }

        public string? ClientNumber
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string? FirstName
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string? LastName
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public DateTime Birthdate
        {
            get { return GetBackingValue<DateTime>(); }
            set { SetBackingValue(value); }
        }

        public SessionSummary? LatestSessionSummary
        {
            get { return GetBackingValue<SessionSummary>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Starts with a fresh SessionSummary, so LatestSessionSummary is non-null until a caller
        /// sets it to null, which its nullable type still allows.
        /// </summary>
        public ClientSummary()
        {
            LatestSessionSummary = new SessionSummary();
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact same runtime type, so a derived instance never equals a plain
            // ClientSummary.
            if (obj.GetType() != GetType())
                return false;
            return Equals((ClientSummary)obj);
        }

        protected bool Equals(ClientSummary other)
        {
            // ClientId uses OfficeClientId's == operator; LatestSessionSummary goes through static
            // object.Equals, so two null sessions match and otherwise SessionSummary's override
            // decides.
            return ClientId == other.ClientId 
                   && string.Equals(ClientNumber, other.ClientNumber) 
                   && string.Equals(FirstName, other.FirstName) 
                   && string.Equals(LastName, other.LastName) 
                   && Birthdate.Equals(other.Birthdate) 
                   && Equals(LatestSessionSummary, other.LatestSessionSummary);
        }

        /// <summary>
        /// Folds the same six properties as Equals in the same order, multiplying by 397 and XORing
        /// inside unchecked so overflow wraps; null strings and a null session contribute 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ClientId.GetHashCode();
                hashCode = (hashCode * 397) ^ (ClientNumber != null ? ClientNumber.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (FirstName != null ? FirstName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (LastName != null ? LastName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Birthdate.GetHashCode();
                hashCode = (hashCode * 397) ^ (LatestSessionSummary != null ? LatestSessionSummary.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
