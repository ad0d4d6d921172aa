/*
 * Observer of a store transaction's lifetime; TransactionalStore's transactions report start when
 * opened, committing and committed around a commit, rolled back on rollback, and ended on dispose.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    public interface IAwareStoreTransaction<T>
        where T: class
    {
        void OnTransactionStarted(string entryId);

        void OnTransactionCommitting(IStoreTransaction<T> transaction);

        void OnTransactionCommitted(string entryId);

        void OnTransactionRollingBack(IStoreTransaction<T> transaction);

        void OnTransactionRolledBack(string entryId);

        void OnTransactionEnded(string entryId);
    }
}
