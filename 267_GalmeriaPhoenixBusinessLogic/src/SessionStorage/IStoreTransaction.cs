/*
 * A disposable unit of work over one store entry, exposing its id, working data, commit and
 * rollback.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using System;

    public interface IStoreTransaction<T>: IDisposable
        where T: class
    {
        string EntryId { get; }

        string TransactionContext { get; }

        T Data { get; set; }

        void Commit();

        void Rollback();
    }
}
