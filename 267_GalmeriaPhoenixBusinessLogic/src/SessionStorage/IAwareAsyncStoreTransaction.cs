/*
 * Adds asynchronous commit hooks to the transaction observer; the committing hook receives the
 * transaction and the settings passed to CommitAsync.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using System.Threading.Tasks;

    public interface IAwareAsyncStoreTransaction<T, TSettings>: IAwareStoreTransaction<T>
        where T: class
    {
        Task OnTransactionCommittingAsync(IAsyncStoreTransaction<T, TSettings> transaction, TSettings settings);

        Task OnTransactionCommittedAsync(string entryId);
    }
}
