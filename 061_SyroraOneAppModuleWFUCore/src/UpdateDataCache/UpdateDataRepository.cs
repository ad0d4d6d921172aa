/*
 * Keeps downloaded update data per instrument serial number in three places. The network data goes
 * into one shared storeable record, the package bytes go into a zip file in an app-data backup
 * folder, and the combined object goes into an in-memory cache. A save writes storage and then the
 * cache. A read tries the cache first and falls back to rebuilding from the record and the file. A
 * one-slot semaphore makes store, restore and remove take turns on storage. Consent is kept apart,
 * as a marker in a second single record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.MemoryCache;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.IO;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.WFU.Core.UpdateDataCache;

internal sealed class UpdateDataRepository : IUpdateDataRepository
{
    private const string ConsentStoredValue = "stored";
    private readonly IRepository<UpdateConsentStoreable> _updateConsentRepository;
    private readonly IRepository<HiUpdateDataStoreable> _hiUpdateDataRepository;
    private readonly IFileEditor _fileEditor;
    private readonly IAppDirectorySource _appDirectorySource;
    private readonly IAppLogger<UpdateDataRepository> _logger;
    /// <summary>
    /// The code reads and writes one record per repository under these fixed ids. Each change loads
    /// the whole record, changes it and writes it back.
    /// </summary>
    private readonly Guid _consentStoredId = new("5709bbe0-a78d-4921-8352-16c098595e76");
    private readonly Guid _hiUpdateDataId = new("0809d064-eda7-485f-8d02-7dad14b548f2");

    /// <summary>
    /// Lets one holder in at a time, so the read-modify-write steps of store, restore and remove do
    /// not interleave. It is not reentrant, so a holder must not wait on it again.
    /// </summary>
    private readonly SemaphoreSlim _storageLocker = new(1, 1);
    private readonly MemoryCache<HiUpdateData>
        _updateDataCache = new();

    public UpdateDataRepository(IRepository<UpdateConsentStoreable> updateConsentRepository,
        IRepository<HiUpdateDataStoreable> hiUpdateDataRepository,
        IFileEditor fileEditor,
        IAppDirectorySource appDirectorySource,
        IAppLogger<UpdateDataRepository> logger)
    {
        _updateConsentRepository = updateConsentRepository;
        _hiUpdateDataRepository = hiUpdateDataRepository;
        _fileEditor = fileEditor;
        _appDirectorySource = appDirectorySource;
        _logger = logger;
    }

    /// <summary>
    /// Writes storage first and fills the cache only if that succeeds, so a failed save leaves no
    /// new cache entry. Any exception is logged and returned as false.
    /// </summary>
    public async Task<bool> TrySaveUpdateDataAsync(HiUpdateData hiUpdateData)
    {
        try
        {
            _logger.LogOperationStarted();
            await StoreDataAsync(hiUpdateData);
            _updateDataCache.AddOrUpdate(hiUpdateData.SerialNumber, hiUpdateData);

            _logger.LogOperationSucceeded();

            return true;
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e);
            return false;
        }
    }

    /// <summary>
    /// A cache hit returns at once. On a miss the data is rebuilt from storage and cached. A serial
    /// number missing from the stored record throws inside RestoreDataAsync and comes back here as
    /// null.
    /// </summary>
    public async Task<HiUpdateData?> TryGetUpdateDataAsync(string serialNumber)
    {
        try
        {
            _logger.LogOperationStarted();
            if (_updateDataCache.TryGetValue(serialNumber, out var data))
            {
                return data;
            }

            var cacheData = await RestoreDataAsync(serialNumber);
            _updateDataCache.AddOrUpdate(serialNumber, cacheData);
            _logger.LogOperationSucceeded();

            return cacheData;
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e);
            return null;
        }
    }

    public async Task StoreUpdateConsentAsync(string serialNumber)
    {
        // If no record exists yet, an empty one is created. TryAdd returns false for a key already
        // present, so a repeated call writes nothing.
        var data = await _updateConsentRepository.GetAsync(_consentStoredId)
                   ?? new UpdateConsentStoreable(_consentStoredId, new Dictionary<string, string>());

        if (data.ConsentStoredValues.TryAdd(GetConsentKey(serialNumber), ConsentStoredValue))
        {
            await _updateConsentRepository.PutAsync(data);
        }
    }

    public async Task<bool> IsConsentStoredAsync(string serialNumber)
    {
        var data = await _updateConsentRepository.GetAsync(_consentStoredId);
        var wfuConsentStored = string.Empty;
        // With no record, wfuConsentStored stays empty. With a missing key, TryGetValue sets it to
        // null. Both cases give false, because only the exact marker "stored" counts.
        data?.ConsentStoredValues.TryGetValue(GetConsentKey(serialNumber), out wfuConsentStored);

        return wfuConsentStored?.Equals(ConsentStoredValue) ?? false;
    }

    /// <summary>
    /// Holds the lock across file, record and cache removal. Exceptions are logged and not
    /// rethrown.
    /// </summary>
    public async Task RemoveUpdateDataAsync(string serialNumber)
    {
        try
        {
            await _storageLocker.WaitAsync();
            _logger.LogOperationStarted();
            
            // This must run before the cache entry is removed, because the package path is built
            // from the cached entry's package uid. Without a cached entry, no file is deleted.
            RemoveUpdatePackageFromPath(serialNumber);
            await RemoveHiUpdateData(serialNumber);

            _updateDataCache.TryRemoveValue(serialNumber);
            _logger.LogOperationEnded();
        }
        catch (Exception e)
        {
            _logger.LogOperationFailed(e);
        }
        finally
        {
            _storageLocker.Release();
        }
    }

    private void RemoveUpdatePackageFromPath(string serialNumber)
    {
        if (_updateDataCache.TryGetValue(serialNumber, out var data) && data is not null)
        {
            var updateFilePath = GetPackageFileFullPath(serialNumber, data.UpdateAvailableNetworkData.UpdatePackageUid);
            _fileEditor.DeleteFileFromPath(updateFilePath);
        }
    }

    /// <summary>
    /// The network data is recorded first. The zip is written only if no file exists at its path,
    /// so a package already backed up for this serial number and uid is kept as it is.
    /// </summary>
    private async Task StoreDataAsync(HiUpdateData updateData)
    {
        try
        {
            await _storageLocker.WaitAsync();
            
            var networkData = updateData.UpdateAvailableNetworkData;
            await StoreHiUpdateData(updateData.SerialNumber, networkData);

            var path = GetPackageFileFullPath(updateData.SerialNumber, networkData.UpdatePackageUid);

            if (File.Exists(path))
            {
                return;
            }

            await _fileEditor.SaveBytesToFileAsync(path, updateData.DownloadedPackage.Content);
        }
        finally
        {
            _storageLocker.Release();
        }
    }

    /// <summary>
    /// Reads the shared record and looks up the serial number; the indexer throws
    /// KeyNotFoundException when it is absent. It then reads the zip bytes from the path built from
    /// that entry's package uid and rebuilds the update data.
    /// </summary>
    private async Task<HiUpdateData> RestoreDataAsync(string serialNumber)
    {
        try
        {
            await _storageLocker.WaitAsync();
            var hiUpdateData = await _hiUpdateDataRepository.GetAsync(_hiUpdateDataId);
            var updateAvailableNetworkData = hiUpdateData.UpdateNetworkData[serialNumber];
            
            var uid = updateAvailableNetworkData.UpdatePackageUid;
            var fileFullPath = GetPackageFileFullPath(serialNumber, uid);
            var fileContent = await _fileEditor.ReadBytesFromFileAsync(fileFullPath);
            
            var downloadedPackage = new DownloadedPackage(fileContent);

            return new HiUpdateData(downloadedPackage, updateAvailableNetworkData, serialNumber);
        }
        finally
        {
            _storageLocker.Release();
        }
    }

    private static string GetConsentKey(string serialNumber)
    {
        // Example: serial "123" gives "WfuConsent_123".
        return $"WfuConsent_{serialNumber}";
    }

    /// <summary>
    /// Creates the backup folder on each call, which does nothing if it already exists. Example:
    /// serial "123" and uid "abc" give AppDataDirectory/UpdateDataBackup/123abc.zip.
    /// </summary>
    private string GetPackageFileFullPath(string serialNumber, string packageId)
    {
        var packageFilePath = Path.Combine(_appDirectorySource.AppDataDirectory, "UpdateDataBackup");

        Directory.CreateDirectory(packageFilePath);
        var fileName = $"{serialNumber}{packageId}.zip";
        return Path.Combine(packageFilePath, fileName);
    }

    private async Task StoreHiUpdateData(string serialNumber, UpdateAvailableNetworkData data)
    {
        var updateData = await _hiUpdateDataRepository.GetAsync(_hiUpdateDataId)
                         ?? new HiUpdateDataStoreable(_hiUpdateDataId, new Dictionary<string, UpdateAvailableNetworkData>());
        // TryAdd keeps an existing entry for this serial number, so a later save with other
        // network data does not replace it in storage.
        if (updateData.UpdateNetworkData.TryAdd(serialNumber, data))
        {
            await _hiUpdateDataRepository.PutAsync(updateData);
        }
    }

    private async Task RemoveHiUpdateData(string serialNumber)
    {
        var updateData = await _hiUpdateDataRepository.GetAsync(_hiUpdateDataId);

        // Writes back only when the serial number was present. A missing record or key leaves
        // storage untouched.
        if (updateData?.UpdateNetworkData.Remove(serialNumber) == true)
        {
            await _hiUpdateDataRepository.PutAsync(updateData);
        }
    }
}
