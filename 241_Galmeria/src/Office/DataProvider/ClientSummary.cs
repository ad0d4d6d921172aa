/*
 * Lightweight client record with identity, names and birth date that fetches its latest fitting
 * session summary and whether it has fitting sessions on demand through an IDataAccessor. The
 * ClientId is built lazily from Id and ConnectionHandle and cached, and both of those setters drop
 * the cache so the id follows their current values. Equality compares the summary fields, which
 * includes loading a session summary for both objects.
 */
using System;

using Galmeria.Phoenix.BusinessLogic.OasDataProvider;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Office.DataProvider
{
    public class ClientSummary : IClientSummary, IEquatable<IClientSummary>
    {
        private DateTime birthDate = Constants.UnspecifiedDate;

        public ClientSummary(IDataAccessor dataAccessor, int id, ConnectionHandle connectionHandle)
        {
            DataAccessor = dataAccessor;
            ConnectionHandle = connectionHandle;
            // The id field is set directly, while the handle goes through its setter, which leaves
            // the cached ClientId null before first use.
            this.id = id;
        }

        private IDataAccessor dataAccessor;
        private ClientId clientId;

        #region IClientSummary Members

        public IDataAccessor DataAccessor { get => (dataAccessor);
            set => dataAccessor = value;
        }

        public IClientId ClientId {
            get {
                if (clientId == null)
                {
                    // The first read builds the id from the current Id and ConnectionHandle; later
                    // reads reuse it until a setter clears it.
                    clientId = new ClientId(Id, ConnectionHandle);
                }
                return clientId;
            }
            protected set {
                // The assigned value is never stored: anything other than the cached instance,
                // null included, clears the cache so the getter rebuilds it.
                if (!ReferenceEquals(clientId, value))
                {
                    clientId = null;
                }
            }
        }

        public string ClientNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime BirthDate
        {
            get { return birthDate; }
            set { birthDate = (value == DateTime.MinValue) ? Constants.UnspecifiedDate : DataToolbox.TruncateMilliseconds(value); }
        }

        public IDataProviderSessionSummary LatestSessionSummary
        {
            get
            {
                try
                {
                    // Each read calls the accessor again; the three listed exception types become
                    // null, while any other exception propagates to the caller.
                    return dataAccessor.LoadLastFittingSessionSummary(ClientId);
                }
                catch (OasDataProviderException)
                {
                    return null;
                }
                catch (ArgumentException)
                {
                    return null;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        public bool HasFittingSessions
        {
            get { return dataAccessor.HasFittingSessions(ClientId); }
        }

        #endregion

        public static bool operator ==(ClientSummary first, ClientSummary second)
        {
            return Equals(first, second);
        }

        public static bool operator !=(ClientSummary first, ClientSummary second)
        {
            return !Equals(first, second);
        }

        #region IEquatable<ClientSummary> Members

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }

            // The exact type test makes this overload return false for any subclass instance;
            // ClientData supplies its own override.
            return (obj.GetType() == typeof (ClientSummary)) && Equals((ClientSummary) obj);
        }

        public bool Equals(ClientSummary other)
        {
            // A null other fails the interface comparison first, so its members are never read.
            return Equals((IClientSummary)other) &&  Equals(other.DataAccessor, DataAccessor) && Equals(other.ConnectionHandle, ConnectionHandle);
        }

        public bool Equals(IClientSummary other)
        {
            if (other == null) { return false; }

            if (ReferenceEquals(this, other)) { return true; }

            // Reads LatestSessionSummary on both objects, so each comparison loads two summaries;
            // summaries that are not DataProviderSessionSummary become null on both sides and
            // count as equal.
            return  Equals(other.ClientId, ClientId) &&
                    Equals(other.ClientNumber, ClientNumber) &&
                    Equals(other.FirstName, FirstName) &&
                    Equals(other.LastName, LastName) &&
                    DataToolbox.Equals(other.BirthDate, BirthDate) &&
                    Equals(other.LatestSessionSummary as DataProviderSessionSummary, LatestSessionSummary as DataProviderSessionSummary);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: with a null handle, number and names every later step XORs 0, so the
                // result is the ClientId hash multiplied by 397 four times with unchecked
                // wraparound.
                int result = ClientId.GetHashCode();
                result = (result * 397) ^ (ConnectionHandle != null ? ConnectionHandle.GetHashCode() : 0);
                result = (result * 397) ^ (ClientNumber != null ? ClientNumber.GetHashCode() : 0);
                result = (result * 397) ^ (FirstName != null ? FirstName.GetHashCode() : 0);
                result = (result * 397) ^ (LastName != null ? LastName.GetHashCode() : 0);
                return result;
            }
        }
        #endregion

        #region ClientId Members
        public ConnectionHandle ConnectionHandle { get => (connectionHandle);
            set {
                // Clearing the cached ClientId before storing the new value makes the next
                // ClientId read build from the updated handle.
                ClientId = null;
                connectionHandle = value;
            }
        }
        public int Id { get => (id);
            set {
                ClientId = null;
                id = value;
            }
        }

        private ConnectionHandle connectionHandle;
        private int id;

        #endregion
    }
}
