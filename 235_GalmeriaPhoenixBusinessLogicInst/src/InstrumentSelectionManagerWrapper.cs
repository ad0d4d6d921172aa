/*
 * Exposes the instrument selection manager through IInstrumentSelectionManager, taking session ids
 * and resolving each to session data from session storage. Queries read a session snapshot, while
 * commands open a write transaction, call the manager on the transaction's session and commit.
 * SelectInstruments always commits once the manager returns; the invalidate, branded-style and
 * copy commands commit only when the manager reports a change. When a session id is empty or
 * cannot be resolved, the failure is logged with the calling method's name and the call does
 * nothing, returning an empty selection or false.
 */
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManagerInterface;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Exported as the singleton IInstrumentSelectionManager implementation; the manager it wraps
    /// is injected as the concrete singleton.
    /// </summary>
    [Export("Implementation", typeof(IInstrumentSelectionManager), IsSingleton = true)]
    public sealed class InstrumentSelectionManagerWrapper : IInstrumentSelectionManager, ILoggable
    {
        private readonly InstrumentSelectionManager implementation;
        private readonly ISessionStorage sessionStorage;

        /// <summary>
        /// This property is used by the Composition Framework to inject the Logger
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public InstrumentSelectionManagerWrapper(InstrumentSelectionManager implementation, ISessionStorage sessionStorage, [Instance(IsOptional = true)] ILogging<InstrumentSelectionManagerWrapper> logging = null)
        {
            this.implementation = implementation;
            this.sessionStorage = sessionStorage;
            Logging = logging;
        }

        /// <summary>
        /// Behaves the same as GetInstrumentSelectionSnapshot: both read the session and return an
        /// empty selection when it cannot be found.
        /// </summary>
        public Sideable<InstrumentKey> SyncedOnQueueQueryGetInstrumentSelection(string fittingSessionId)
        {
            if(TryGetSessionDataForQuery(fittingSessionId, out var sessionData))
            {
                return implementation.GetInstrumentSelection(sessionData);
            }
            else
            {
                return new Sideable<InstrumentKey>();
            }
        }

        public Sideable<InstrumentKey> GetInstrumentSelectionSnapshot(string fittingSessionId)
        {
            if(TryGetSessionDataForQuery(fittingSessionId, out var sessionData))
            {
                return implementation.GetInstrumentSelection(sessionData);
            }
            else
            {
                return new Sideable<InstrumentKey>();
            }
        }

        public Sideable<bool> AreSelectionsCompatible(Sideable<InstrumentKey> firstSelection, Sideable<InstrumentKey> secondSelection, bool allowDifferentRemovableSpeaker)
        {
            return implementation.AreSelectionsCompatible(firstSelection, secondSelection, allowDifferentRemovableSpeaker);
        }

        public Sideable<bool> HasHigherOrEqualReleasePackageVersion(Sideable<InstrumentKey> thisSelection, Sideable<InstrumentKey> thanSelection)
        {
            return implementation.HasHigherOrEqualReleasePackageVersion(thisSelection, thanSelection);
        }

        public bool HasDifferentReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection)
        {
            return implementation.HasDifferentReleasePackageVersion(currentSelection, newSelection);
        }

        public bool UpdatedSideHasLatestReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection)
        {
            return implementation.UpdatedSideHasLatestReleasePackageVersion(currentSelection, newSelection);
        }

        /// <summary>
        /// Passes null as the initial selection, so the manager converts only newSelection.
        /// </summary>
        public void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection, string requestId = null)
        {
            if(TryGetSessionDataForCommand(fittingSessionId, out var transaction))
            {
                using (transaction)
                {
                    // The manager may open and commit its own connection transaction while this
                    // session transaction is still open; this outer Commit runs after that.
                    implementation.SelectInstruments(transaction.Session, newSelection, null, requestId);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Stays false when the session cannot be opened or there was no module data to reset.
        /// </summary>
        public bool InvalidateSmartSpeakerModuleData(string fittingSessionId, StrictSide side)
        {
            var invalidated = false;

            if (TryGetSessionDataForCommand(fittingSessionId, out var transaction))
            {
                using (transaction)
                {
                    invalidated = implementation.InvalidateSmartSpeakerModuleData(transaction.Session, side);

                    if (invalidated)
                    {
                        transaction.Commit();
                    }
                }
            }

            return invalidated;
        }

        public void UpdateBrandedStyleName(string fittingSessionId, Sideable<string?> brandedStyleName)
        {
            if (TryGetSessionDataForCommand(fittingSessionId, out var transaction))
            {
                using (transaction)
                {
                    if (implementation.UpdateBrandedStyleName(transaction.Session, brandedStyleName))
                    {
                        transaction.Commit();
                    }
                }
            }
        }
        public void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection,Sideable<InstrumentKey> initialSelection, string requestId = null)
        {
            if (TryGetSessionDataForCommand(fittingSessionId, out var transaction))
            {
                using (transaction)
                {
                    implementation.SelectInstruments(transaction.Session, newSelection,initialSelection, requestId);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Reads the source and writes the destination; because of the &amp;&amp; the destination
        /// transaction is only opened once the source is found.
        /// </summary>
        public void CopyInstrumentConfiguration(
            string sourceSessionId,
            string destinationSessionId,
            StrictSide side)
        {
            if (
                TryGetSessionDataForQuery(sourceSessionId, out var sourceSessionData)
                && TryGetSessionDataForCommand(destinationSessionId, out var destinationSessionDataTransaction))
            {
                using (destinationSessionDataTransaction)
                {
                    if (implementation.CopyInstrumentConfiguration(sourceSessionData, destinationSessionDataTransaction.Session, side))
                    {
                        // The program manager and settings requery events are raised only after
                        // the destination has been committed.
                        destinationSessionDataTransaction.Commit();
                        implementation.CopyInstrumentConfigurationCallback(destinationSessionId);
                    }
                }
            }
        }


        /// <summary>
        /// CallerMemberName fills in the public method's name, so the log shows which operation
        /// received the bad id.
        /// </summary>
        private bool TryGetSessionDataForQuery(
    string fittingSessionId,
    out SessionData sessionData,
    [CallerMemberName] string callerMemberName = null)
        {
            if (string.IsNullOrEmpty(fittingSessionId))
            {
                sessionData = null;
                this.Log().Error(callerMemberName + ": fittingSessionId cannot be null or empty.");
                return false;
            }

            // A missing session gives false with an error logged, and sessionData stays null.
            sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
            if (sessionData == null)
            {
                this.Log().Error(callerMemberName + ": SessionData with '" + fittingSessionId + "' cannot be found.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// On any failure the out transaction is null and no using block is entered, so callers
        /// never dispose or commit a missing transaction.
        /// </summary>
        private bool TryGetSessionDataForCommand(
            string fittingSessionId,
            out ISessionDataTransaction sessionDataTransaction,
            [CallerMemberName] string callerMemberName = null)
        {
            if (string.IsNullOrEmpty(fittingSessionId))
            {
                sessionDataTransaction = null;
                this.Log().Error(callerMemberName + ": fittingSessionId cannot be null or empty.");
                return false;
            }

            // Fails when storage cannot provide a write transaction for the id, which may also
            // mean the session does not exist.
            if (!sessionStorage.TryGetSessionForWrite(fittingSessionId, out sessionDataTransaction))
            {
                this.Log().Error(callerMemberName + ": SessionData transaction '" + fittingSessionId + "' cannot be obtained.");
                return false;
            }

            return true;
        }
    }
}
