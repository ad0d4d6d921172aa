/*
 * Gives derived data contexts access to one fitting session's stored data. It reads a cached copy
 * from session storage, or the writable copy while a transaction is open. Derived classes set
 * FittingSessionId once and then read SessionData. StartTransaction fetches a write session and
 * returns this same object as the transaction, so Commit, Rollback and Session calls come back
 * through this instance. Dispose clears both the cached read copy and the transaction. Instrument
 * connection state and the medium id come from a separate medium connection storage, keyed by the
 * same fitting session id.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal abstract class SessionDataContextBase : ISessionDataContextBase, ISessionDataTransaction, IDisposable, ILoggable
    {
        /// <summary>
        /// Read copy of the session, loaded on first access and kept until Dispose.
        /// </summary>
        private SessionData sessionData;
        /// <summary>
        /// Write session from StartTransaction. It stays set after Commit or Rollback, so only
        /// Dispose lets a new transaction start.
        /// </summary>
        private ISessionDataTransaction transaction;
        private readonly ISessionStorage sessionStorage;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private string fittingSessionId;

        protected SessionDataContextBase(
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            ILogging logging)
        {
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.Logging = logging;
        }

        protected SessionData SessionData
        {
            get
            {
                // An open transaction takes precedence, so reads inside a transaction see the
                // writable copy rather than the cached read copy.
                if (transaction is not null)
                {
                    return transaction.Session;
                }

                // Loaded only once: later calls return the same object until Dispose resets the
                // field.
                sessionData ??= sessionStorage.GetSessionForRead(FittingSessionId);

                // A null session is logged but still returned, so callers must handle it.
                if (sessionData is null)
                {
                    this.Log().Error("Session data is null. Might indicate wrong fitting session Id.");
                }

                return sessionData;
            }
        }

        protected string MediumSessionId
        {
            get
            {
                // The success flag is not checked; the out value is returned as it is.
                mediumConnectionStorage.TryFindMediumConnectionId(
                    FittingSessionId,
                    out var fitId);
                return fitId;
            }
        }

        protected Sideable<bool> AreInstrumentsConnected()
        {
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(
                    this.FittingSessionId,
                    out var mediumData))
            {
                // When this session has no medium connection, both sides count as disconnected.
                return new Sideable<bool> { Left = false, Right = false };
            }

            // A side whose state is null counts as not connected, because the null-conditional
            // yields null, which never equals Connected.
            return new Sideable<bool>
            {
                Left = mediumData.ConnectionState.Left?.ConnectionStatus == InstrumentConnectionStatus.Connected,
                Right = mediumData.ConnectionState.Right?.ConnectionStatus == InstrumentConnectionStatus.Connected
            };
        }

        public string FittingSessionId
        {
            get => fittingSessionId;
            protected set
            {
                // Once a non-null id is stored, any further assignment throws, so the context
                // stays bound to one session.
                if (fittingSessionId is not null)
                {
                    throw new InvalidOperationException("Fitting session id was already set");
                }

                fittingSessionId = value;
            }
        }

        public ISessionDataTransaction StartTransaction()
        {
            // Only one transaction per context is allowed. Because the field is cleared only in
            // Dispose, a second call after Commit also throws.
            if (this.transaction is not null)
            {
                throw new InvalidOperationException($"Previous transaction is not yet committed!");
            }

            transaction = this.sessionStorage.GetSessionForWrite(this.FittingSessionId);
            // The context itself is returned, so the caller's Commit and Rollback reach the
            // explicit interface members below.
            return this;
        }

        public ILogging Logging { get; private set; }

        protected virtual void SaveSessionData()
        {
            if (this.transaction is null)
            {
                throw new InvalidOperationException("No transaction to commit. Call StartTransaction before working on session data.");
            }

            this.transaction.Commit();
            this.Log().Debug("Session data saved to SessionStorage.");
        }

        void IDisposable.Dispose()
        {
            // The inner transaction is disposed before the fields are cleared. The next
            // SessionData read then reloads from storage.
            this.transaction?.Dispose();
            this.transaction = null;
            this.sessionData = null;
        }

        #region ISessionDataTransaction

        SessionData ISessionDataTransaction.Session
        {
            get => this.SessionData;
            set => throw new NotSupportedException("Session cannot be replaced.");
        }

        void ISessionDataTransaction.Commit()
        {
            this.SaveSessionData();
        }

        void ISessionDataTransaction.Rollback()
        {
            if (this.transaction is null)
            {
                throw new InvalidOperationException("Nothing to rollback");
            }

            this.transaction.Rollback();
        }

        #endregion
    }
}
