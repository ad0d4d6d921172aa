/*
 * Writes one key/value pair into the secure storage repository for the migration workers,
 * reporting the outcome as a boolean instead of an exception.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Storage.SecureStorage;

namespace Syrora.OneApp.Lib.Storage.Migration;

internal sealed class MauiSecureStorageDataWriter : IMauiSecureStorageDataWriter
{
    private readonly IAppLogger<MauiSecureStorageDataWriter> _logger;
    private readonly ISecureStorageRepository _secureStorageRepository;

    public MauiSecureStorageDataWriter(IAppLogger<MauiSecureStorageDataWriter> logger,
        ISecureStorageRepository secureStorageRepository)
    {
        _logger = logger;
        _secureStorageRepository = secureStorageRepository;
    }

    public async Task<bool> Save(string key, string value)
    {
        try
        {
            await _secureStorageRepository.SetValueAsync(key, value);
        }
        catch (Exception ex)
        {
            // Any exception is logged with the key and the exception message, but not the value.
            // It is then turned into false so the calling worker can combine results.
            _logger.Error(ex, "Couldn't save data in the secure storage : key: {key}, reason: {Message}", new object[] { key, ex.Message }, nameof(Save));
            return false;
        }

        return true;
    }
}
