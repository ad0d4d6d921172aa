using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

/// <summary>
/// SemaphoreSlim based implementation of <see cref="IStorageSemaphore"/>.
/// </summary>
public sealed class StorageSemaphore : IStorageSemaphore
{
    /// <inheritdoc/>
    public Task WaitAsync() => _semaphoreSlim.WaitAsync();

    /// <inheritdoc/>
    public int Release() => _semaphoreSlim.Release();

    #region Fields

    /// <summary>
    /// A count of one makes this a mutual-exclusion lock. Every WaitAsync must be paired with
    /// exactly one Release.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim = new(1);

    #endregion
}
