/*
 * Keeps values of T in a concurrent dictionary keyed by entry id, each paired with at most one
 * open write transaction, and hands readers copies made by the clone function. Opening a write
 * transaction swaps in a new StoreEntry that carries the transaction and its working data. Commit
 * swaps in that data as the stored value, and Dispose swaps the transaction back out. Every swap
 * is a compare-and-swap TryUpdate against the entry read just before, so a concurrent change makes
 * the call fail rather than overwrite. The injected observer is told when each transaction starts,
 * commits, rolls back and ends.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.Threading.Tasks;

    using Galmeria.Phoenix.ApplicationService.LoggingService;

    public sealed class TransactionalStore<T, TSettings>: ITransactionalStore<T>, ILoggable
        where T: class
    {
        /// <summary>
        /// Each value pairs the committed data with its open transaction, or null when none is
        /// open; StoreEntry compares by reference, which TryUpdate relies on to notice that another
        /// thread replaced the entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, StoreEntry> entries = new ConcurrentDictionary<string, StoreEntry>();

        /// <summary>
        /// cloneFunc makes the copies given to readers and to transactions opened on existing
        /// entries; the observer is shared by every transaction this store opens.
        /// </summary>
        public TransactionalStore(
            Func<T, T> cloneFunc,
            IAwareAsyncStoreTransaction<T, TSettings> awareStoreTransaction,
            ILogging logging)
        {
            this.cloneFunc = cloneFunc;
            this.awareStoreTransaction = awareStoreTransaction;
            this.logging = logging;
        }

        public ILogging Logging => this.logging;

        /// <summary>
        /// Throwing form of the core call: its error text becomes the message, so an empty id gives
        /// "CreateForWrite - entryId cannot be empty entryId=''.".
        /// </summary>
        public IStoreTransaction<T> GetOrCreateForWrite(string entryId, Func<T> createNewEntry)
        {
            Contract.Requires(!string.IsNullOrEmpty(entryId));
            Contract.Requires(createNewEntry != null);

            if (this.TryGetOrCreateForWriteCore(entryId, createNewEntry, out IStoreTransaction<T> transaction, out string errorMessage))
            {
                return transaction;
            }
            else
            {
                throw new InvalidOperationException($"CreateForWrite - {errorMessage}.");
            }
        }

        /// <summary>
        /// Returns false with a null transaction when the id is empty or another thread added the
        /// same id first; an id that already has an open transaction still throws, because the core
        /// lookup throws in that case.
        /// </summary>
        public bool TryGetOrCreateForWrite(string entryId, Func<T> createNewEntry, out IStoreTransaction<T> transaction)
        {
            Contract.Requires(!string.IsNullOrEmpty(entryId));
            Contract.Requires(createNewEntry != null);

            return this.TryGetOrCreateForWriteCore(entryId, createNewEntry, out transaction, out _);
        }

        /// <summary>
        /// Opens a transaction on the existing entry if there is one, otherwise creates the entry;
        /// the lookup and the insert are separate steps, so TryAdd settles any race between them.
        /// </summary>
        private bool TryGetOrCreateForWriteCore(
            string entryId,
            Func<T> createNewEntry,
            out IStoreTransaction<T> transaction,
            out string errorMessage)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                transaction = null;
                errorMessage = $"entryId cannot be empty entryId='{entryId}'";
                return false;
            }

            // Any failure here falls through to creation, including losing a TryUpdate race on an
            // existing id; TryAdd then fails because the id exists, and the caller gets the "added
            // in mean time" message.
            if (this.TryGetForWriteCore(entryId, out transaction, out errorMessage))
            {
                return true;
            }

            // No clone is taken for a new entry: the stored value and the transaction's data start
            // as the same instance. createNewEntry runs even if TryAdd later loses the race, and
            // its result is then dropped.
            T entry = createNewEntry();
            StoreEntry storeEntry = new StoreEntry(
                entry,
                new StoreTransaction(this, entry, entryId, this.awareStoreTransaction, this.Log().CreateLogging<StoreTransaction>()));


            // Fails if another thread inserted this id after the lookup above.
            if (!this.entries.TryAdd(entryId, storeEntry))
            {
                transaction = null;
                errorMessage = $"There is already existing data entry for entryId='{entryId}' that was added in mean time";
                return false;
            }
            // Begin runs only once the entry is in the dictionary, so the observer's start notice
            // always refers to a stored entry.
            storeEntry.Transaction.Begin();
            transaction = storeEntry.Transaction;
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// A missing or empty id logs a warning and returns null instead of throwing. While a write
        /// transaction is open, this still returns the last committed value, cloned so the caller
        /// cannot change the stored instance.
        /// </summary>
        public T GetForRead(string entryId)
        {
            Contract.Requires(!string.IsNullOrEmpty(entryId));

            if (string.IsNullOrEmpty(entryId))
            {
                this.Log().Warn("GetForRead ignored. Invalid data id:{0}", entryId);
                return null;
            }

            if (!this.entries.TryGetValue(entryId, out StoreEntry entry))
            {
                this.Log().Warn("GetForRead: Data:{0} is not there", entryId);
                return null;
            }

            T result = entry.Entry;
            if (result != null)
            {
                result = this.cloneFunc(result);
            }

            return result;
        }

        public IStoreTransaction<T> GetForWrite(string entryId)
        {
            Contract.Requires(!string.IsNullOrEmpty(entryId));

            if (this.TryGetForWriteCore(entryId, out IStoreTransaction<T> transaction, out string errorMessage))
            {
                return transaction;
            }
            else
            {
                throw new InvalidOperationException($"GetForWrite - {errorMessage}.");
            }
        }

        public bool TryGetForWrite(string entryId, out IStoreTransaction<T> transaction)
        {
            return this.TryGetForWriteCore(entryId, out transaction, out _);
        }

        /// <summary>
        /// Opens a transaction by replacing the entry with one that keeps the committed data and
        /// carries a new transaction holding a clone, so edits stay private until commit. A missing
        /// id returns false, but an entry that already has a transaction throws, even when the
        /// caller is a Try method.
        /// </summary>
        private bool TryGetForWriteCore(string entryId, out IStoreTransaction<T> transaction, out string errorMessage)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                transaction = null;
                errorMessage = $"entryId cannot be empty entryId='{entryId}'";
                return false;
            }

            if (!this.entries.TryGetValue(entryId, out StoreEntry entry))
            {
                transaction = null;
                errorMessage = $"Unable to retrieve data for entryId='{entryId}'.";
                return false;
            }

            if (entry.Transaction != null)
            {
                // The message includes the stack trace captured when the other transaction was
                // created, showing where it was opened.
                throw new InvalidOperationException($"There is already open transaction for entryId='{entryId}' with context='{Environment.NewLine}{entry.Transaction.TransactionContext}{Environment.NewLine}'");
            }

            // The transaction works on newValue, while entry.Entry stays the committed value that
            // readers see.
            T newValue = this.cloneFunc(entry.Entry);
            StoreEntry newEntry = new StoreEntry(
                entry.Entry,
                new StoreTransaction(this, newValue, entryId, this.awareStoreTransaction, this.Log().CreateLogging<StoreTransaction>()));

            // TryUpdate compares the current value with the entry read above using
            // StoreEntry.Equals, so it fails if another thread opened a transaction or committed
            // in between.
            if (!this.entries.TryUpdate(entryId, newEntry, entry))
            {
                transaction = null;
                errorMessage = $"There is already open transaction for entryId='{entryId}' that was added in mean time";
                return false;
            }

            newEntry.Transaction.Begin();
            transaction = newEntry.Transaction;
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Throwing form of TryRemoveCore.
        /// </summary>
        public void Remove(string entryId)
        {
            Contract.Requires(!string.IsNullOrEmpty(entryId));

            if (!this.TryRemoveCore(entryId, out string errorMessage))
            {
                throw new InvalidOperationException($"Remove - {errorMessage}.");
            }
        }

        /// <summary>
        /// Returns false for an empty or absent id, but throws if the entry has an open
        /// transaction.
        /// </summary>
        public bool TryRemove(string entryId)
        {
            return this.TryRemoveCore(entryId, out _);
        }

        private bool TryRemoveCore(string entryId, out string errorMessage)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                errorMessage = $"entryId cannot be empty entryId='{entryId}'";
                return false;
            }

            if (!this.entries.TryGetValue(entryId, out StoreEntry entry))
            {
                errorMessage = $"Unable to remove data for non existing entryId='{entryId}'.";
                return false;
            }

            // An entry with an open transaction is not removed; the message shows where that
            // transaction was created.
            if (entry.Transaction != null)
            {
                throw new InvalidOperationException(
                    $"Unable to remove data as there is already open transaction for entryId='{entryId}' with context='{entry.Transaction.TransactionContext}'");
            }

            // Fails only if another thread removed the id after the lookup above.
            if (!this.entries.TryRemove(entryId, out _))
            {
                errorMessage = $"There is no entry for entryId='{entryId}' as it was removed in mean time";
                return false;
            }

            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Scans every stored value, including those with open transactions, and the filter is
        /// handed the stored instances themselves. Single throws unless exactly one matches; the
        /// match is returned as a clone.
        /// </summary>
        public T FindSingle(Func<T, bool> filter)
        {
            var result = this.cloneFunc(this.entries.Values.Single(e => filter(e.Entry)).Entry);
            return result;
        }

        /// <summary>
        /// Returns null when nothing matches and throws when more than one does; a matching entry
        /// whose stored value is null comes back as null without calling cloneFunc.
        /// </summary>
        public T FindSingleOrDefault(Func<T, bool> filter)
        {
            var entry = this.entries.Values.SingleOrDefault(e => filter(e.Entry));
            T result = entry?.Entry;
            if (result != null)
            {
                result = this.cloneFunc(result);
            }
            return result;
        }

        public string FindEntryIdSingle(Func<T, bool> filter)
        {
            // ToArray takes a snapshot of the pairs, so each key and value come from the same
            // moment; throws unless exactly one entry matches.
            return this.entries.ToArray().Single(e => filter(e.Value.Entry)).Key;
        }

        public string FindEntryIdSingleOrDefault(Func<T, bool> filter)
        {
            // With no match, SingleOrDefault yields a default KeyValuePair whose Key is null, so
            // null is returned.
            return this.entries.ToArray().SingleOrDefault(e => filter(e.Value.Entry)).Key;
        }

        public bool Contains(string entryId)
        {
            return this.entries.ContainsKey(entryId);
        }

        /// <summary>
        /// Called on commit: stores the transaction's data as the committed value and keeps the
        /// same transaction attached, so the entry stays locked until Dispose detaches it. Throws
        /// if the entry was removed or replaced after it was read.
        /// </summary>
        private void UpdateEntryData(StoreTransaction transaction)
        {
            if (!this.entries.TryGetValue(transaction.EntryId, out StoreEntry entry))
            {
                throw new InvalidOperationException($"Unable to update entry data that not exists in storage '{transaction.EntryId}'; context='{transaction.TransactionContext}'.");
            }

            var newEntry = new StoreEntry(transaction.Data, entry.Transaction);
            if (!this.entries.TryUpdate(transaction.EntryId, newEntry, entry))
            {
                throw new InvalidOperationException(
                    $"Unable to update entry data as storage entry was modified in mean time '{transaction.EntryId}'; context='{transaction.TransactionContext}'.");
            }
        }

        /// <summary>
        /// Called from Dispose: detaches the transaction and leaves the stored data as it is. It
        /// throws if the entry is gone or holds a different transaction, so a stale transaction
        /// cannot clear a newer one.
        /// </summary>
        private void RemoveEntryTransaction(StoreTransaction transaction)
        {
            if (!this.entries.TryGetValue(transaction.EntryId, out StoreEntry entry))
            {
                throw new InvalidOperationException($"Unable to remove transaction that not exists in storage '{transaction.EntryId}'; context='{transaction.TransactionContext}'.");
            }

            if (entry.Transaction != transaction)
            {
                throw new InvalidOperationException($"The transaction objects in storage entry and passed are different '{transaction.EntryId}'; context='{transaction.TransactionContext}'.");
            }

            StoreEntry newEntry = new StoreEntry(entry.Entry, null);
            if (!this.entries.TryUpdate(transaction.EntryId, newEntry, entry))
            {
                throw new InvalidOperationException(
                    $"Unable to remove transaction as storage entry was modified in mean time '{transaction.EntryId}'; context='{transaction.TransactionContext}'.");
            }
        }

        /// <summary>
        /// Immutable pair of committed data and open transaction; each change replaces the whole
        /// StoreEntry, so TryUpdate can compare the current value with the one expected.
        /// </summary>
        private sealed class StoreEntry: IEquatable<StoreEntry>
        {
            public StoreEntry(T entry, StoreTransaction transaction)
            {
                this.Entry = entry;
                this.Transaction = transaction;
            }

            public T Entry { get; }

            public StoreTransaction Transaction { get; }

            public bool Equals(StoreEntry other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // Both parts are compared by reference, so entries with equal-looking data held in
                // different instances count as different, which is what lets TryUpdate detect a
                // replaced entry.
                return ReferenceEquals(this.Entry, other.Entry) && ReferenceEquals(this.Transaction, other.Transaction);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                return obj is StoreEntry other && ReferenceEquals(this.Entry, other.Entry)
                                               && ReferenceEquals(this.Transaction, other.Transaction);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // unchecked lets the product wrap on overflow instead of throwing; a null part
                    // contributes 0.
                    return ((this.Entry?.GetHashCode() ?? 0) * 397) ^ (this.Transaction?.GetHashCode() ?? 0);
                }
            }
        }

        /// <summary>
        /// Each open write gets one of these. It holds the working data, reports each stage to the
        /// observer and writes back to the store on commit and on dispose. Commit or rollback ends
        /// it, after which both throw; only Dispose detaches it from the store entry.
        /// </summary>
        private sealed class StoreTransaction: IAsyncStoreTransaction<T, TSettings>, ILoggable
        {
            private readonly TransactionalStore<T, TSettings> store;

            private T data;

            private readonly ILogging logging;

            private readonly IAwareAsyncStoreTransaction<T, TSettings> awareStoreTransaction;

            /// <summary>
            /// Set by commit, even when UpdateEntryData throws, and by rollback; Dispose rolls back
            /// only while it is false.
            /// </summary>
            private bool transactionEnded;

            public ILogging Logging => this.logging;

            public StoreTransaction(
                TransactionalStore<T, TSettings> store,
                T data,
                string entryId,
                IAwareAsyncStoreTransaction<T, TSettings> awareStoreTransaction,
                ILogging logging)
            {
                this.EntryId = entryId;
                this.store = store;
                this.data = data;
                this.awareStoreTransaction = awareStoreTransaction;
                this.logging = logging;
                // Captures the creating call stack, which the error messages about conflicting or
                // failed transactions include.
                this.TransactionContext = Environment.StackTrace;
            }

            public void Begin()
            {
                this.awareStoreTransaction.OnTransactionStarted(this.EntryId);
            }

            /// <summary>
            /// Rolls back if still open, then always tries to detach from the store. A failure in
            /// either step is logged at Info and swallowed, so OnTransactionEnded is still raised.
            /// A second Dispose makes RemoveEntryTransaction throw, because the entry no longer
            /// holds this transaction; that is logged and swallowed the same way, and the ended
            /// notice is raised again.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    try
                    {
                        if (!this.transactionEnded)
                        {
                            this.RollbackCore();
                        }
                    }
                    finally
                    {
                        this.store.RemoveEntryTransaction(this);
                    }
                }
                catch (Exception ex)
                {
                    this.Log().Info($"Auto rollback on Dispose failed due to '{ex.Message}',{Environment.NewLine} context={this.TransactionContext}");
                }

                this.awareStoreTransaction.OnTransactionEnded(this.EntryId);
            }

            public string EntryId { get; }

            public string TransactionContext { get; }

            public T Data
            {
                get => this.data;
                set
                {
                    // Null is refused; removing data goes through the store's Remove, not through
                    // a null value.
                    if (value == null)
                    {
                        throw new InvalidOperationException("You cannot null data. Please use Delete* operation.");
                    }

                    this.data = value;
                }
            }

            public void Commit()
            {
                if (this.transactionEnded)
                {
                    throw new InvalidOperationException("Cannot commit Transaction when already is ended.");
                }
                this.CommitCore();
            }

            public Task CommitAsync(TSettings settings)
            {
                if (this.transactionEnded)
                {
                    throw new InvalidOperationException("Cannot commit Transaction when already is ended.");
                }
                return this.CommitCoreAsync(settings);
            }

            public void Rollback()
            {
                if (this.transactionEnded)
                {
                    throw new InvalidOperationException("Cannot rollback Transaction when already is ended.");
                }
                this.RollbackCore();
            }

            /// <summary>
            /// The committing hook runs first, so if it throws nothing is stored and the
            /// transaction stays open. Once UpdateEntryData is reached, the transaction counts as
            /// ended even if that call throws, and in that case the committed hook does not run.
            /// </summary>
            private void CommitCore()
            {
                this.awareStoreTransaction.OnTransactionCommitting(this);
                try
                {
                    this.store.UpdateEntryData(this);
                }
                finally
                {
                    this.transactionEnded = true;
                }

                this.awareStoreTransaction.OnTransactionCommitted(this.EntryId);
            }

            /// <summary>
            /// Same order as CommitCore, using the async hooks; the committing hook receives the
            /// settings and is awaited before the store is updated.
            /// </summary>
            private async Task CommitCoreAsync(TSettings settings)
            {
                await this.awareStoreTransaction.OnTransactionCommittingAsync(this, settings);

                try
                {
                    this.store.UpdateEntryData(this);
                }
                finally
                {
                    this.transactionEnded = true;
                }

                await this.awareStoreTransaction.OnTransactionCommittedAsync(this.EntryId);
            }

            /// <summary>
            /// Nothing in the store needs undoing because the working data was never written, so
            /// rollback only marks the end and tells the observer. An entry created by
            /// GetOrCreateForWrite stays in the store after rollback.
            /// </summary>
            private void RollbackCore()
            {
                this.transactionEnded = true;
                this.awareStoreTransaction.OnTransactionRolledBack(this.EntryId);
            }
        }

        /// <summary>
        /// Applied to every value handed to readers and to the working copy of transactions opened
        /// on existing entries.
        /// </summary>
        private readonly Func<T, T> cloneFunc;

        /// <summary>
        /// Passed to each StoreTransaction this store creates.
        /// </summary>
        private readonly IAwareAsyncStoreTransaction<T, TSettings> awareStoreTransaction;

        private readonly ILogging logging;
    }
}
