/*
 * Runs session work as a priority action on a fitting session's action queue and blocks the caller
 * until the work has finished. CommitTransaction turns a plain action into a TryCommitTransaction
 * callback that always answers true. TryCommitTransaction opens a write transaction inside the
 * queued action. It commits when the callback returns true, rolls back when it returns false, and
 * disposes the transaction in both cases.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public static class SessionHelpers
    {
        public static void WaitOnActionQueue(this Lazy<IActionQueue> actionQueue, string fittingSessionId, Action action)
        {
            // The queued action is waited on, so this returns only after the action has run.
            actionQueue.Value.QueuePriorityAction(fittingSessionId, action, nameof(WaitOnActionQueue)).Wait();
        }

        public static void CommitTransaction(this Lazy<ISessionStorage> sessionStorage, Lazy<IActionQueue> actionQueue, string fittingSessionId, Action<ISessionDataTransaction> commitAction)
        {
            if (commitAction == null)
            {
                throw new ArgumentNullException(nameof(commitAction), "Committing action cannot be null.");
            }

            // Because the wrapper always returns true, work given to CommitTransaction is
            // committed unless it throws.
            TryCommitTransaction(sessionStorage, actionQueue, fittingSessionId, tx =>
            {
                commitAction(tx);
                return true;
            });
        }

        public static void TryCommitTransaction(this Lazy<ISessionStorage> sessionStorage, Lazy<IActionQueue> actionQueue,  string fittingSessionId, Func<ISessionDataTransaction, bool> tryCommitAction)
        {
            if (tryCommitAction == null)
            {
                throw new ArgumentNullException(nameof(tryCommitAction), "Committing action cannot be null.");
            }

            WaitOnActionQueue(actionQueue, fittingSessionId, () =>
            {
                // The write transaction is opened and closed within the queued action, so its
                // whole lifetime lies inside the queue's serialized work.
                using (var tx = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
                {
                    if (tryCommitAction(tx))
                    {
                        tx.Commit();
                    }
                    else
                    {
                        tx.Rollback();
                    }
                }
            });
        }
    }
}
