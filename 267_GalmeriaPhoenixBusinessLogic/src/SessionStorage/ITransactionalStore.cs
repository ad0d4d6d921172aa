/*
 * Keyed store whose entries are changed through write transactions; the Try methods report failure
 * by returning false, the others throw. The Find methods pick the single entry a filter matches
 * and return its data or its id.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using System;

    public interface ITransactionalStore<T>
        where T: class
    {
        IStoreTransaction<T> GetOrCreateForWrite(string entryId, Func<T> createNewEntry);

        bool TryGetOrCreateForWrite(string entryId, Func<T> createNewEntry, out IStoreTransaction<T> transaction);

        T GetForRead(string entryId);

        IStoreTransaction<T> GetForWrite(string entryId);

        bool TryGetForWrite(string entryId, out IStoreTransaction<T> transaction);

        void Remove(string entryId);

        bool TryRemove(string entryId);

        T FindSingle(Func<T, bool> filter);

        T FindSingleOrDefault(Func<T, bool> filter);

        string FindEntryIdSingle(Func<T, bool> filter);

        string FindEntryIdSingleOrDefault(Func<T, bool> filter);

        bool Contains(string entryId);
    }
}
