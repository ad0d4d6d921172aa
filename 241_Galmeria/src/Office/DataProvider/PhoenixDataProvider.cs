// using Galmeria.Phoenix.ClinicalData;
// using Oas.Phoenix.SignalCalculation;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// This class implements loading and saving of the instrument loggings of a client.
    /// </summary>
    internal class InstrumentLogging : IInstrumentLogging
    {
        private readonly IDataAccessor dataAccessor;

        /// <summary>
        /// Constructor for InstrumentLogger.
        /// </summary>
        /// <param name="dataAccessor">Loads an saves the instrument loggings.</param>
        /// <param name="clientDataReadOnly">The active client.</param>
        public InstrumentLogging(IDataAccessor dataAccessor, IClientDataReadOnly clientDataReadOnly)
        {
            this.dataAccessor = dataAccessor;
            // The client is fixed at construction, so every load and save in this instance uses
            // this client's id.
            ClientData = clientDataReadOnly;
        }

        /// <inheritdoc />
        public IClientDataReadOnly ClientData { get; private set; }

        /// <inheritdoc />
        public IList<IDataProviderItem> LoadAllInstrumentLoggings()
        {
            try {
                // Any exception from storage is rethrown as OasDataProviderException with the
                // original as inner exception, so callers handle one error type.
                return dataAccessor.LoadAllInstrumentLoggings(ClientData.ClientId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public IDataProviderItem LoadLatestInstrumentLogging()
        {
            try {
                // The last list element is taken as the latest logging, so this relies on the
                // accessor's list order. Returns null when the client has no loggings.
                return dataAccessor.LoadAllInstrumentLoggings(ClientData.ClientId).LastOrDefault();
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public void SaveInstrumentsLogging(IDataProviderItem instrumentLoggingData)
        {
            try {
                // Adds a logging for the active client rather than replacing earlier ones.
                dataAccessor.AddInstrumentLogging(ClientData.ClientId, instrumentLoggingData);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

    }

    /// <summary>
    /// This class implements the management for the sessions.
    /// </summary>
    internal class SessionManager : ISessionManager
    {
        private readonly IDataAccessor dataAccessor;

        /// <summary>
        /// Constructor for SessionManager.
        /// </summary>
        /// <param name="dataAccessor">The data accessor.</param>
        /// <param name="clientReadOnly">The current clientdata.</param>
        public SessionManager(IDataAccessor dataAccessor, IClientDataReadOnly clientReadOnly)
        {
            this.dataAccessor = dataAccessor;

            // The client is fixed at construction, so every session call in this instance uses
            // this client's id.
            ClientData = clientReadOnly;
        }

        /// <inheritdoc />
        public IClientDataReadOnly ClientData { get; private set; }

        /// <inheritdoc />
        public ISessionData AppendSession(ISessionData sessionData)
        {
            try {
                // Returns the session object from the accessor, which callers should use instead
                // of the one they passed in.
                return dataAccessor.SaveSessionData(ClientData.ClientId, sessionData);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public ISessionId GetActiveSessionId()
        {
            try {
                return dataAccessor.GetActiveSessionId(ClientData.ClientId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public IList<ISessionId> GetSessionIds()
        {
            try {
                return dataAccessor.LoadSessionIds(ClientData.ClientId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public ISessionData LoadSessionData(ISessionId sessionId)
        {
            try {
                // A null result is passed through unchanged and is not treated as an error.
                var sessionData = dataAccessor.LoadSessionData(ClientData.ClientId, sessionId);
                //Resolve data issues.
                if(sessionData != null && !DataToolbox.ValidateSessionData(sessionData))
                {
                    sessionData.HasBeenModifiedToBeValid = true;
                }
                return sessionData;
            } catch (Exception ex) {
                // Exceptions thrown by validation are wrapped the same way as storage errors.
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public IDataProviderSessionSummary LoadSessionSummary(ISessionId sessionId)
        {
            try {
                return dataAccessor.LoadSessionSummary(ClientData.ClientId, sessionId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public void RemoveSession(ISessionId sessionId)
        {
            try {
                dataAccessor.RemoveSessionData(ClientData.ClientId, sessionId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public void SetActiveSession(ISessionId sessionId)
        {
            try {
                // Only the active session id is stored. Loading that session is a separate call.
                dataAccessor.SetActiveSessionId(ClientData.ClientId, sessionId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }
    }

    /// <summary>
    /// This class implements the management for the users.
    /// </summary>
    internal class UserManager : IUserManager
    {
        private readonly IDataAccessor dataAccessor;

        /// <summary>
        /// Constructor for UserManager.
        /// </summary>
        /// <param name="dataAccessor">The data accessor.</param>
        public UserManager(IDataAccessor dataAccessor)
        {
            this.dataAccessor = dataAccessor;
        }

        /// <inheritdoc />
        public IUser ActiveUser { get { return dataAccessor.ActiveUser; } }


        /// <inheritdoc />
        public IList<IUserId> GetUserIds()
        {
            try {
                return dataAccessor.LoadUserIds();
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public IUser LoadUser(IUserId userId)
        {
            try {
                // Users are not scoped to a client. This manager takes no client data.
                return dataAccessor.LoadUser(userId);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }

        /// <inheritdoc />
        public IUser SaveUser(IUser userData)
        {
            try {
                return dataAccessor.SaveUser(userData);
            } catch (Exception ex) {
                throw new OasDataProviderException(ex);
            }
        }
    }

    /// <summary>
    /// Event arguments carrying a session id.
    /// </summary>
    public class SessionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionId">The current session id.</param>
        public SessionEventArgs(ISessionId sessionId)
        {
            // SessionId has a public setter, so a handler can replace it after construction.
            SessionId = sessionId;
        }

        /// <summary>
        /// The curremt session id.
        /// </summary>
        public ISessionId SessionId { get; set; }
    }

    /// <summary>
    /// Event arguments carrying a client id.
    /// </summary>
    public class ClientEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="clientId">The current client id.</param>
        public ClientEventArgs(IClientId clientId)
        {
            ClientId = clientId;
        }

        /// <summary>
        /// The curremt client id.
        /// </summary>
        public IClientId ClientId { get; set; }
    }

    /// <summary>
    /// Passes the connection key to a channel.
    /// </summary>
    public class ConnectionKeyEventArgs : EventArgs
    {
        /// <summary>
        /// Connection key.
        /// </summary>
        public ConnectionKey ConnectionKey { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionKeyEventArgs()
        {
        }
    }
}
