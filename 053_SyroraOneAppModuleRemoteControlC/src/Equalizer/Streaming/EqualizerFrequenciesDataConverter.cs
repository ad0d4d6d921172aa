/*
 * Rewrites a stored legacy equalizer JSON record into a newer, smaller shape. In the legacy shape
 * each band carries a value, bounds and a label. The new shape keeps only each band's value, along
 * with the save date and both serial numbers. Convert reads the input and writes the result with
 * the same general JSON options. Any failure, including a null result, is logged and returns an
 * empty string, which callers take to mean there is nothing to store.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
// using Syrora.OneApp.Lib.WatchIntegration.Contracts.Devices;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming
{
    public sealed record EqualizerFrequency(double Value, double Minimum, double Maximum, string Label);

    public sealed record LegacyStorageEqualizerFrequencies(
        List<EqualizerFrequency> Frequencies,
        DateTime SaveDate,
        string LeftSerialNumber,
        string RightSerialNumber);

    public sealed record StorageEqualizerFrequencies(
        List<double> Frequencies,
        DateTime SaveDate,
        string LeftSerialNumber,
        string RightSerialNumber);

    public sealed class EqualizerFrequenciesDataConverter : ILegacyDataConverter
    {
        private readonly IAppLogger<EqualizerFrequenciesDataConverter> _logger;

        public EqualizerFrequenciesDataConverter(IAppLogger<EqualizerFrequenciesDataConverter> logger)
        {
            _logger = logger;
        }

        public string Convert(string input)
        {
            try
            {
                // General defaults match property names case-sensitively and use no naming policy,
                // so the stored JSON must use the records' exact property names.
                var options = new JsonSerializerOptions(JsonSerializerDefaults.General);

                var deserializedLegacyObject = JsonSerializer.Deserialize<LegacyStorageEqualizerFrequencies>(input, options);
                // Deserialize returns null when the input is the JSON literal null; malformed JSON
                // throws instead and is handled by the catch below.
                if (deserializedLegacyObject == null)
                {
                    _logger.Error(
                        @"Couldn't deserialize stored band gains : {input}",
                        new object[] { input },
                        nameof(Convert));

                    return string.Empty;
                }

                // Keeps only each band's gain, in order; for example, bands with values 2.5 and -1
                // become [2.5, -1]. A missing Frequencies array comes back as null and throws
                // here, which also ends in the catch.
                var frequencies = deserializedLegacyObject.Frequencies.ConvertAll(f => f.Value);

                var converted = new StorageEqualizerFrequencies(
                        frequencies,
                        deserializedLegacyObject.SaveDate,
                        deserializedLegacyObject.LeftSerialNumber,
                        deserializedLegacyObject.RightSerialNumber);

                var serializedFrequencies = JsonSerializer.Serialize(converted, options);

                return serializedFrequencies;
            }
            catch (Exception e)
            {
                _logger.Error(
                     exception: e,
                     @"Couldn't deserialize stored band gains : {input}",
                     new object[] { input },
                     nameof(Convert));

                return string.Empty;
            }

        }
    }
}
