/*
 * Declares an async repository contract; items are classes implementing IStoreable, addressed by
 * their Guid Id.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Database
{
    public interface IRepository<T> where T : class, IStoreable
    {
        Task<T> GetAsync(Guid id);
        Task<IEnumerable<T>> GetAsync();
        Task<T> InsertAsync(T value);
        Task<T> PutAsync(T value);
        Task DeleteAsync(Guid id);
    }
}
