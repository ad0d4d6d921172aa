/*
 * Answers whether tinnitus modulation is changeable for a program. It reads stored entries first
 * and asks the tinnitus modulation tracker only when no entry exists for that program. Repository
 * entries are held in a lazily loaded in-memory list. Loading, adding to and clearing that list,
 * along with repository writes, all run under a one-slot semaphore. New answers from the tracker
 * are written back in the background. ClearStoredData deletes every entry and drops the list, so
 * the next read reloads from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.RemoteControl.Core.Tinnitus.Persistency;

public sealed class TinnitusModulationChangeableManager : ITinnitusModulationChangeableManager
{
    private readonly IRepository<TinnitusModulationChangeableStoreable> _repository;
    private readonly ITinnitusModulationTracker _tinnitusModulationTracker;
    private readonly IAppLogger<TinnitusModulationChangeableManager> _logger;
    
    /// <summary>
    /// This is a one-slot semaphore and it is not reentrant. Code that holds it must not call
    /// GetModulationStoreables, which waits on it too.
    /// </summary>
    private readonly SemaphoreSlim _databaseGate;

    // Contains items from database. This simple cache makes reduce IO operations with the database.
    private IList<TinnitusModulationChangeableStoreable> _localCache = null;

    public TinnitusModulationChangeableManager(
        IRepository<TinnitusModulationChangeableStoreable> repository,
        ITinnitusModulationTracker tinnitusModulationTracker,
        IAppLogger<TinnitusModulationChangeableManager> logger)
    {
        _repository = repository;
        _tinnitusModulationTracker = tinnitusModulationTracker;
        _logger = logger;
        _databaseGate = new SemaphoreSlim(1, 1);
    }
    
    public async Task ClearStoredData()
    {
        // The entries are loaded before taking the gate, because GetModulationStoreables waits on
        // the same semaphore and would never return if the gate were already held.
        var storedData = await GetModulationStoreables();

        try
        {
            await _databaseGate.WaitAsync();
            await storedData.ForEachAsync(item => _repository.DeleteAsync(item.Id));
            
            // We must remove our cache because the DB is empty now
            _localCache = null;
        }
        finally
        {
            _databaseGate.Release();
        }
    }

    public async Task<bool> IsChangeableForProgram(int programId)
    {
        _logger.Debug("Checking if TinnitusModulation is changeable for program: {programId}", [programId], nameof(IsChangeableForProgram));
        
        var storedData = await GetModulationStoreables();
        
        var modulationForProgramInDatabase = storedData.FirstOrDefault(i => i.ProgramId == programId);

        // IsChangeable is a bool here, so this check only fails when no entry exists for the
        // program. A stored false is returned without asking the tracker.
        if (modulationForProgramInDatabase?.IsChangeable != null)
        {
            _logger.Debug("Retrieved TinnitusModulation changeable for program: {programId} value from cache: {fromCache}", [programId, modulationForProgramInDatabase.IsChangeable], nameof(IsChangeableForProgram));
            return modulationForProgramInDatabase.IsChangeable;
        }

        var retrievedModulation = await _tinnitusModulationTracker.GetModulationForProgram(programId);
        
        _logger.Debug("Retrieved TinnitusModulation changeable for program: {programId} value from HI: {fromHi_IsChangeable}", [programId, retrievedModulation?.IsChangeable], nameof(IsChangeableForProgram));
        
        // Only a real answer is saved. The save runs in the background, and this method returns
        // without waiting for it.
        if (retrievedModulation != null)
        {
            SaveToRepository(programId, retrievedModulation);
        }

        // A null from the tracker is not stored, so the next call for that program asks the
        // tracker again.
        return retrievedModulation?.IsChangeable ?? false; // Treat null value as false
    }

    private void SaveToRepository(int programId, Lib.Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulation retrievedModulation)
    {
        var modulationForProgramNotInDatabase = new TinnitusModulationChangeableStoreable()
        {
            IsChangeable = retrievedModulation.IsChangeable,
            ProgramId = programId,
            Id = Guid.NewGuid(), // Always new, because we always have one entry for one program
        };

        // Observable.Return followed by DoAsync and Subscribe starts the save without the caller
        // awaiting it.
        Observable
            .Return(modulationForProgramNotInDatabase)
            .DoAsync(async modulationForProgram =>
            {
                try
                {
                    _logger.Debug("Saving new value: {retrievedModulation_IsChangeable} for program: {programId} to database and local cache", [retrievedModulation.IsChangeable, programId], nameof(SaveToRepository));
                    await _databaseGate.WaitAsync();
                    // If the cache has not been loaded yet it stays null, and the new entry is
                    // read when GetModulationStoreables first loads the repository.
                    _localCache?.Add(modulationForProgram);

                    await _repository.PutAsync(modulationForProgram);
                    _logger.Debug("Saved to database and local cache", nameof(SaveToRepository));
                }
                finally
                {
                    _databaseGate.Release();
                }
            })
            .Subscribe();
    }
    
    private async Task<IList<TinnitusModulationChangeableStoreable>> GetModulationStoreables()
    {
        IList<TinnitusModulationChangeableStoreable> itemsFromCache;
        try
        {
            await _databaseGate.WaitAsync();
            itemsFromCache = _localCache;

            // The first call loads the whole repository. Later calls return a copy of the same list
            // without I/O until ClearStoredData resets it to null.
            itemsFromCache ??= _localCache = (await _repository.GetAsync()).ToList();
            // Callers get their own copy, so they can enumerate it outside the gate while
            // SaveToRepository adds to _localCache.
            itemsFromCache = itemsFromCache.ToList();
        }
        finally
        {
            _databaseGate.Release();
        }

        return itemsFromCache;
    }
}
