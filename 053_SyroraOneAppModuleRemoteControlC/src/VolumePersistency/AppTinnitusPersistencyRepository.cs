/*
 * Keeps tinnitus volume and mute values per program and side in one repository record with a fixed
 * id, and replays them through the volume manager. Saves merge partial data into existing entries
 * under a one-permit semaphore, so concurrent read-modify-write cycles on the record cannot
 * interleave. Applying looks up both sides for a program and sends one tinnitus change request. A
 * new pairing deletes the whole record.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;
using Syrora.OneApp.Module.RemoteControl.Core.Program;

namespace Syrora.OneApp.Module.RemoteControl.Core.VolumePersistency;

public sealed class AppTinnitusPersistencyRepository : IAppTinnitusPersistencyRepository
{
    /// <summary>
    /// Shared with the migration worker, which writes under the same id.
    /// </summary>
    internal static System.Guid AppTinnitusId { get; } = System.Guid.Parse("24867eba-942b-4d67-bf6a-b5b4a8a2df40");

    private readonly IAppProgramTracker _programTracker;
    private readonly IRepository<AppTinnitusStoreable> _repository;
    private readonly IVolumeManager _volumeManager;
    private readonly ITriggerSourceKeeper<TriggerSource> _volumeTriggerSource;
    private readonly IAppLogger<AppTinnitusPersistencyRepository> _logger;
    private readonly SemaphoreSlim _saveSynchronizer = new(1, 1);


    public AppTinnitusPersistencyRepository(
        IAppProgramTracker programTracker,
        IHiChangeDetector hiChangeDetector,
        IRepository<AppTinnitusStoreable> repository,
        IVolumeManager volumeManager,
        ITriggerSourceKeeper<TriggerSource> volumeTriggerSource,
        IAppLogger<AppTinnitusPersistencyRepository> logger)
    {
        _programTracker = programTracker;
        _repository = repository;
        _volumeManager = volumeManager;
        _volumeTriggerSource = volumeTriggerSource;
        _logger = logger;

        // Only NewPairing passes the filter; every other change type leaves stored values alone.
        hiChangeDetector
            .Where(changeType => changeType is HiChangeType.NewPairing)
            .Do(_ => ClearStoredData())
            .Subscribe();
    }

    public async Task SaveVolumeData(TinnitusPersistenceVolume data)
    {
        // The program is read before the lock is taken, so a waiting save uses the program that
        // was current when it was called; with no current program the save is dropped.
        int? programId = _programTracker.CurrentProgram?.Id;

        if (programId == null)
            return;

        try
        {
            await _saveSynchronizer.WaitAsync();
            await SaveTinnitusVolume(programId.Value, data);
        }
        finally
        {
            _saveSynchronizer.Release();
        }
    }

    public async Task ApplyPersistedTinnitusVolume(int programId)
    {
        var storedVolume = await Retrieve(programId);

        if (storedVolume != null)
        {
            // A side with no stored entry falls back to defaults in the request (volume 0, not
            // muted); for example, only left stored as (12, muted) sends left 12 muted and right 0
            // unmuted.
            var request = new VolumeChangeRequest.Builder(Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Tinnitus)
                .WithLeftVolumeRequest(storedVolume.LeftVolume.GetValueOrDefault())
                .WithRightVolumeRequest(storedVolume.RightVolume.GetValueOrDefault())
                .WithLeftMuteRequest(storedVolume.LeftMuted.GetValueOrDefault())
                .WithRightMuteRequest(storedVolume.RightMuted.GetValueOrDefault())
                .Build();

            // Set before the send so the keeper already holds TinnitusReminder when the change
            // goes out; it is not reset afterwards.
            _volumeTriggerSource.Current = TriggerSource.TinnitusReminder;
            await _volumeManager.SendVolumeChangeAsync(request);
        }
    }

    private async Task<TinnitusPersistenceVolume?> Retrieve(int programId)
    {
        var tinnitusStore = await _repository.GetAsync(AppTinnitusId);

        if (tinnitusStore == null ||
            tinnitusStore.SavedValues.IsNullOrEmpty())
            return null;

        var left = ReadStoredData(tinnitusStore.SavedValues, Side.Left, programId);
        var right = ReadStoredData(tinnitusStore.SavedValues, Side.Right, programId);

        // Null only when neither side has an entry; one-sided data returns a result with nulls for
        // the missing side.
        if (left == null && right == null)
            return null;

        _logger.Debug($"Retrieved tinnitus volume for program: {programId}. LeftVolume: {left?.Volume} LeftMuted: {left?.IsMuted} RightVolume: {right?.Volume} RightMuted: {right?.IsMuted}");

        return new(left?.Volume, right?.Volume, left?.IsMuted, right?.IsMuted);
    }

    private static (int Volume, bool IsMuted)? ReadStoredData(List<StorageDto> storedVolumeValues, Side side, int programId)
    {
        // The first match wins if several entries share a side and program.
        var storedVolume = storedVolumeValues.FirstOrDefault(r => r.Side == side && r.ProgramId == programId);

        if (storedVolume != null)
            return(storedVolume.Value, storedVolume.IsMuted);

        return null;
    }

    private async Task SaveTinnitusVolume(int programId, TinnitusPersistenceVolume data)
    {
        // A missing record starts as a new empty one, and a null list is replaced by an empty
        // list.
        var tinnitusStore = await _repository.GetAsync(AppTinnitusId) ?? new AppTinnitusStoreable(AppTinnitusId, []);
        var values = tinnitusStore.SavedValues ?? [];

        // A side is touched only when volume or mute is supplied. Example: existing left (8,
        // muted) plus LeftVolume 5 and LeftMuted null becomes (5, muted).
        if (data.LeftVolume.HasValue || data.LeftMuted.HasValue)
        {
            var storageDto = GetValueToStore(programId, values, Side.Left, data.LeftVolume, data.LeftMuted);
            // StorageDto does not override Equals, so Contains compares references: an existing
            // entry was updated in place and is skipped, while a new one is appended.
            if (!values.Contains(storageDto))
                values.Add(storageDto);
        }

        if (data.RightVolume.HasValue || data.RightMuted.HasValue)
        {
            var storageDto = GetValueToStore(programId, values, Side.Right, data.RightVolume, data.RightMuted);
            if (!values.Contains(storageDto))
                values.Add(storageDto);
        }

        _logger.Debug($"Saving tinnitus volume data for program: {programId}. LeftVolume: {data.LeftVolume} LeftMuted: {data.LeftMuted} RightVolume: {data.RightVolume} RightMuted: {data.RightMuted}");

        // Needed when SavedValues was null and values is a fresh list.
        tinnitusStore.SavedValues = values;

        await _repository.PutAsync(tinnitusStore);
    }

    private StorageDto GetValueToStore(int programId, List<StorageDto> savedValues, Side side, int? volume, bool? muted)
    {
        // Uses the same side and program match as ReadStoredData, so saves and reads address the
        // same entry.
        var store = savedValues.Find(r => r.Side == side && r.ProgramId == programId);

        if (store != null)
        {
            AssignVolume(store, volume);
            AssignMute(store, muted);
            return store;
        }

        // A new entry keeps defaults for unsupplied fields; RightMuted true alone for a new
        // program stores Value 0, muted.
        var storageDto = new StorageDto
        {
            ProgramId = programId,
            Side = side
        };

        AssignVolume(storageDto, volume);
        AssignMute(storageDto, muted);
        return storageDto;
    }

    private static void AssignVolume(StorageDto savedVolume, int? volume)
    {
        if (volume != null)
            savedVolume.Value = volume.Value;
    }

    private static void AssignMute(StorageDto savedVolume, bool? mute)
    {
        if (mute != null)
            savedVolume.IsMuted = mute.Value;
    }

    /// <summary>
    /// The delete is not awaited, so the record may still exist briefly after the pairing
    /// notification.
    /// </summary>
    private void ClearStoredData() => _repository.DeleteAsync(AppTinnitusId);

    /// <summary>
    /// Side and ProgramId are init-only and form the lookup key; Value and IsMuted stay settable so
    /// saves can update entries in place.
    /// </summary>
    public sealed class StorageDto
    {
        public Side Side { get; init; }
        public int ProgramId { get; init; }
        public int Value { get; set; }
        public bool IsMuted { get; set; }
    }
}
