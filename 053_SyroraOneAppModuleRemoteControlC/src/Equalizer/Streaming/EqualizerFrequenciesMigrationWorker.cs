/*
 * Moves equalizer settings from legacy storage into one repository record. Execute reads four
 * legacy keys in turn: the device streamer key and three program category names. It passes each
 * non-blank value through the converter and collects the successful results in one dictionary
 * keyed by the legacy key. If anything was collected, it writes a single storeable under a fixed
 * id. It returns true when that write returns a value, or when there was nothing to migrate.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
// using Syrora.OneApp.Lib.Networking.Contracts.InternetStatus;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming
{
    public sealed class EqualizerFrequenciesMigrationWorker: IMigrationWorker
    {
        private readonly ILegacyDataConverter _converter;
        private readonly ILegacyDataManager _dataManager;
        private readonly IRepository<EqualizerFrequenciesStoreable> _dataWriter;

        private readonly Guid _equalizerFrequenciesId;

        private const string DeviceStreamerStorageKey = "DeviceStreamer";

        public EqualizerFrequenciesMigrationWorker(ILegacyDataConverter converter, ILegacyDataManager dataManager, IRepository<EqualizerFrequenciesStoreable> dataWriter)
        {
            _converter = converter;
            _dataManager = dataManager;
            _dataWriter = dataWriter;

            // The id is fixed, so every run builds its record under the same id.
            _equalizerFrequenciesId = new Guid("76f7b59b-1b6b-4a82-8bee-d630b238a954");
        }
        public async Task<bool> Execute()
        {
            var storedFrequencies = new Dictionary<string, string>();

            // Each read is awaited before the next starts, so the shared dictionary is never
            // written concurrently.
            await ProcessLegacyStorage(DeviceStreamerStorageKey,storedFrequencies);
            await ProcessLegacyStorage(ProgramCategory.PersonalizedHearing.ToString(), storedFrequencies);
            await ProcessLegacyStorage(ProgramCategory.Sound360.ToString(), storedFrequencies);
            await ProcessLegacyStorage(ProgramCategory.PersonalSoundProfile.ToString(), storedFrequencies);

            if (!storedFrequencies.IsNullOrEmpty())
            {
                var equalizerFrequenciesStoreable = new EqualizerFrequenciesStoreable(_equalizerFrequenciesId, storedFrequencies);

                var result = await _dataWriter.PutAsync(equalizerFrequenciesStoreable);

                // A null result from PutAsync is reported as a failed migration.
                return result != null;
            }

            return true;
        }
        private async Task ProcessLegacyStorage(string storageKey, Dictionary<string,string> storedFrequencies)
        {
            var equaliserFrequenciesString = await _dataManager.ReadFromLegacyStorage(storageKey);

            if (!string.IsNullOrWhiteSpace(equaliserFrequenciesString))
            {
                var convertedData = _converter.Convert(equaliserFrequenciesString);

                if (!string.IsNullOrWhiteSpace(convertedData))
                {
                    // A blank conversion result, which the converter returns on any failure, skips
                    // this key, so one bad legacy record doesn't stop the others.
                    storedFrequencies[storageKey] = convertedData;
                }
            }
        }
    }
}
