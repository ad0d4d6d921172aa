/*
 * Saves and restores the three streaming equalizer band gains for each listening context. All
 * entries live in one stored record under a fixed id. That record holds a dictionary mapping a
 * key, built from the streaming state and program category, to a JSON string. A save reads the
 * record, replaces one entry and writes the record back. Each entry also carries the save time and
 * the serial numbers of the selected instruments. A read returns gains only if the entry still
 * matches the selected instruments and was saved no earlier than their latest fitting date;
 * otherwise the whole record is deleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;
using JetBrains.Annotations;
using StreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public sealed class StreamingEqualizerDataRepository : IStreamingEqualizerDataRepository
{
    internal const string PhoneStreamerStorageKey = "DeviceStreamer";
    internal const string AuracastStreamerStorageKey = "AuracastStreamer";
    /// <summary>
    /// Id of the single record that holds the entries for every key; reads, writes and deletes all
    /// target this id.
    /// </summary>
    internal static Guid EqualizerFrequenciesId { get; } = new("76f7b59b-1b6b-4a82-8bee-d630b238a954");
    private IDateTimeProvider _dateTimeProvider;
    private ISessionStateTracker _sessionStateTracker;
    private IRepository<EqualizerFrequenciesStoreable> _repository;
    private IAppLogger<StreamingEqualizerDataRepository> _appLogger;

    public StreamingEqualizerDataRepository(IDateTimeProvider dateTimeProvider, ISessionStateTracker sessionStateTracker,
        IRepository<EqualizerFrequenciesStoreable> repository, IAppLogger<StreamingEqualizerDataRepository> logger)
    {
        _dateTimeProvider = dateTimeProvider;
        _sessionStateTracker = sessionStateTracker;
        _repository = repository;
        _appLogger = logger;
    }

    public async Task StoreEqualizerDataAsync(BandGains bandGains, StreamingState? streamingState,
        ProgramCategory programCategory)
    {
        string storageKey = ConstructStorageKey(streamingState, programCategory);

        // The existing record is loaded first so that entries stored under other keys survive;
        // only the entry for this key is replaced. Failures in this method are not caught and
        // reach the caller.
        var equalizerFrequenciesStoreable = await RetrieveSavedValues();

        StorageEqualizerFrequencies storageFrequencies = CreateStorageData(bandGains);
        // The stored value is a JSON string holding the gains as doubles, the save time and both
        // serial numbers, not a serialized BandGains.
        equalizerFrequenciesStoreable.EqualizerFrequencies[storageKey] =
            JsonSerializer.Serialize(storageFrequencies);

        await _repository.PutAsync(equalizerFrequenciesStoreable);

        _appLogger.Debug(
            "Saved BandGains \'{bandGains}\' to storage for program category {programCategory} and streaming state \'{streamingState}\'",
            [bandGains, programCategory, streamingState]);
    }

    public async Task<BandGains?> RetrieveEqualizerDataAsync(HearingAidProgram program,
        StreamingState? streamingState)
    {
        _appLogger.Debug(
            "Retrieving equalizer data for program category \'{programCategory}\' and streaming state \'{streamingState}\'",
            [program.ProgramCategory, streamingState]);

        // Reads build the key as saves do, so the key matches what a save under the same streaming
        // type produced.
        string storageKey = ConstructStorageKey(streamingState, program.ProgramCategory);
        try
        {
            // A failure while loading, while parsing the JSON, or while indexing the list below is
            // caught further down and becomes a null result with a warning.
            var equalizerFrequenciesStoreable = await RetrieveSavedValues();
            if (!equalizerFrequenciesStoreable.EqualizerFrequencies.TryGetValue(storageKey, out string? value))
            {
                _appLogger.Debug(
                    "Could not restore equalizer data -> no data stored for key \'{storageKey}\'",
                    [storageKey]);
                // A missing key is not an error: the caller gets null and the stored record is
                // left untouched.
                return null;
            }

            var storageFrequencies = JsonSerializer.Deserialize<StorageEqualizerFrequencies>(value);
            if (!IsSavedDataValid(storageFrequencies))
            {
                _appLogger.Debug("Could not restore equalizer data -> data outdated");
                // This deletes the whole record, so entries under every other key are discarded as
                // well, not just this one.
                ClearStorage();
                return null;
            }

            var frequencies = storageFrequencies.Frequencies;
            // The list is read as low, mid and high in the order CreateStorageData writes them. A
            // list with fewer than three values throws and ends in the catch block. Each double is
            // cast back to int.
            return new BandGains((int)frequencies[0], (int)frequencies[1], (int)frequencies[2]);
        }
        catch (Exception ex)
        {
            _appLogger.Warning(ex, "Could not restore equalizer data -> exception thrown");
            return null;
        }
    }

    /// <summary>
    /// Phone or remote streaming in a Flexible or Personal program gets its own key per category;
    /// Auracast searching and streaming share one key; every other case, including a null state,
    /// falls back to the phone streamer key.
    /// </summary>
    private static string ConstructStorageKey(StreamingState? streamingState, ProgramCategory programCategory)
    {
        // Example: AshaStreaming with Personal gives "Personal"; AshaStreaming with any other
        // category, or a null state, gives the phone streamer key.
        return streamingState switch
        {
            StreamingState.ObleStreaming or StreamingState.AbleStreaming or StreamingState.AshaStreaming
                or StreamingState.EbleStreaming
                when programCategory is ProgramCategory.Flexible or ProgramCategory.Personal => programCategory
                .ToString(),
            StreamingState.EbleBisSearching or StreamingState.EbleBisStreaming => AuracastStreamerStorageKey,
            _ => PhoneStreamerStorageKey
        };
    }
    
    private StorageEqualizerFrequencies CreateStorageData(BandGains bandGains)
    {
        // A missing side is stored as an empty string. The read path compares these values with
        // the serial numbers of the instruments selected at that time.
        string leftSerialNumber = _sessionStateTracker.CurrentState.SelectedHearingInstruments.Left?.GetSerialNumber() ?? string.Empty;
        string rightSerialNumber = _sessionStateTracker.CurrentState.SelectedHearingInstruments.Right?.GetSerialNumber() ?? string.Empty;
        List<double> frequencies = [bandGains.Low, bandGains.Mid, bandGains.High];
        // The current UTC time becomes the save date, which validation later compares with the
        // latest fitting date.
        return new StorageEqualizerFrequencies(frequencies, _dateTimeProvider.GetCurrentUtc(), leftSerialNumber, rightSerialNumber);
    }

    private async Task<EqualizerFrequenciesStoreable> RetrieveSavedValues()
    {
        // When nothing is stored yet, a new empty record with the same id is returned, so callers
        // can index and write EqualizerFrequencies without a null check.
        return await _repository.GetAsync(EqualizerFrequenciesId)
               ?? new EqualizerFrequenciesStoreable(EqualizerFrequenciesId, []);
    }

    private void ClearStorage()
    {
        _repository.DeleteAsync(EqualizerFrequenciesId);
    }

    /// <summary>
    /// A null entry, a serial number mismatch, or a save older than the latest fitting date makes
    /// the entry invalid. The attribute tells the compiler that the argument is non-null whenever
    /// true is returned.
    /// </summary>
    private bool IsSavedDataValid([NotNullWhen(true)] StorageEqualizerFrequencies? storageFrequencies)
    {
        if (storageFrequencies is null)
        {
            return false;
        }
        
        if (!IsDataSavedForCurrentInstruments(storageFrequencies.LeftSerialNumber, storageFrequencies.RightSerialNumber))
        {
            return false;
        }
        
        if (GetLatestHisFittingDate() is { } latestHisFittingDate)
        {
            // Both dates pass through the same truncation helper before they are compared. Because
            // the test is greater-or-equal, a save and a fitting that truncate to the same value
            // count as valid.
            var saveDate = storageFrequencies.SaveDate.TruncateDateTimeWithMinutePrecision();
            var hisFittingDate = latestHisFittingDate.TruncateDateTimeWithMinutePrecision();
            return saveDate >= hisFittingDate;
        }

        return false;
    }

    private DateTime? GetLatestHisFittingDate()
    {
        InstrumentsGroup hearingInstrumentsGroup = _sessionStateTracker.CurrentState.SelectedHearingInstruments;
        DateTime leftFittingDate = hearingInstrumentsGroup.Left?.IdentificationData.LastFittingDate ?? DateTime.MinValue;
        DateTime rightFittingDate = hearingInstrumentsGroup.Right?.IdentificationData.LastFittingDate ?? DateTime.MinValue;
        // Picks the later of the two fitting dates, using DateTime.MinValue for a missing side.
        // Example: left fitted at 10:00 and right at 09:00 gives 10:00; with neither side selected
        // the result is MinValue.
        return leftFittingDate > rightFittingDate ? leftFittingDate : rightFittingDate;
    }
    
    private bool IsDataSavedForCurrentInstruments(string savedLeftSerialNumber, string savedRightSerialNumber)
    {
        // Starts as false, so when no instrument is selected on either side the saved data is
        // treated as not matching.
        bool isSaved = false;
        InstrumentsGroup hearingInstrumentsGroup = _sessionStateTracker.CurrentState.SelectedHearingInstruments;
        if (hearingInstrumentsGroup.Left is not null)
        {
            string serialNumber = hearingInstrumentsGroup.Left.IdentificationData.SerialNumber;
            isSaved = serialNumber == savedLeftSerialNumber;
        }

        if (hearingInstrumentsGroup.Right is not null)
        {
            string serialNumber = hearingInstrumentsGroup.Right.IdentificationData.SerialNumber;
            isSaved = serialNumber == savedRightSerialNumber;
        }

        return isSaved;
    }
}
