/*
 * Extends a store transaction with an awaitable commit that takes caller-supplied settings.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionStorage
{
    using System.Threading.Tasks;

    public interface IAsyncStoreTransaction<T, in TSettings>: IStoreTransaction<T>
        where T: class
    {
        Task CommitAsync(TSettings settings);
    }
}
