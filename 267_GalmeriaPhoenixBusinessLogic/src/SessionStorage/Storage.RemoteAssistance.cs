/*
 * Transaction hooks of Storage for remote assistance sessions, synchronous and asynchronous. Their
 * only work is a commit-time check that the session's RemoteAssistanceId equals the store key it
 * is committed under. Every other hook returns at once.
 */
using System;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    public sealed partial class Storage : IAwareAsyncStoreTransaction<RemoteAssistanceSession, UnitType>
    {
        #region Implementing SaveEventsHandling for remote assistance sessions

        /// <summary>
        /// Remote assistance sessions do not suspend events, so none need resuming in OnTransactionEnded.
        /// </summary>
        void IAwareStoreTransaction<RemoteAssistanceSession>.OnTransactionStarted(string entryId)
        {
        }

        /// <summary>
        /// The check runs before the data is committed, so a mismatched session is stopped here.
        /// </summary>
        void IAwareStoreTransaction<RemoteAssistanceSession>.OnTransactionCommitting(IStoreTransaction<RemoteAssistanceSession> transaction)
        {
            // The data's RemoteAssistanceId must equal the store key at commit.
            if (transaction.EntryId != transaction.Data.RemoteAssistanceId)
            {
                // Both ids go into the message so the mismatch can be traced.
                throw new InvalidOperationException($"Trying to commit remote assistance session with ID '{transaction.Data.RemoteAssistanceId}' under store ID '{transaction.EntryId}'");
            }
        }

        /// <summary>
        /// Nothing was suspended when the transaction started, so there is nothing to undo after a
        /// commit, on rollback or at the end.
        /// </summary>
        void IAwareStoreTransaction<RemoteAssistanceSession>.OnTransactionCommitted(string entryId)
        {
        }

        void IAwareStoreTransaction<RemoteAssistanceSession>.OnTransactionRollingBack(IStoreTransaction<RemoteAssistanceSession> transaction)
        {
        }

        void IAwareStoreTransaction<RemoteAssistanceSession>.OnTransactionRolledBack(string entryId)
        {
        }

        void IAwareStoreTransaction<RemoteAssistanceSession>.OnTransactionEnded(string entryId)
        {
        }

        /// <summary>
        /// Repeats the synchronous commit check. The settings argument is not read.
        /// </summary>
        Task IAwareAsyncStoreTransaction<RemoteAssistanceSession, UnitType>.OnTransactionCommittingAsync(IAsyncStoreTransaction<RemoteAssistanceSession, UnitType> transaction, UnitType settings)
        {
            // The method is not async, so the exception is thrown directly to the caller rather
            // than carried in a faulted task.
            if (transaction.EntryId != transaction.Data.RemoteAssistanceId)
            {
                throw new InvalidOperationException($"Trying to commit remote assistance session with ID '{transaction.Data.RemoteAssistanceId}' under store ID '{transaction.EntryId}'");
            }

            // A completed task tells the caller the check passed and there is nothing to await.
            return Task.CompletedTask;
        }

        /// <summary>
        /// No work follows an asynchronous commit, so an already-completed task is returned.
        /// </summary>
        Task IAwareAsyncStoreTransaction<RemoteAssistanceSession, UnitType>.OnTransactionCommittedAsync(string entryId) => Task.CompletedTask;

        #endregion
    }
}
