/*
 * Usage-logging record describing a transfer: the source adaptation mode, the anonymized
 * instrument keys on both sides, the target connection state and the source program count. It
 * serializes to JSON through SerializableUsageLogging.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
    [Serializable]
    [DataDictionary(
        Type = DataDictionaryCategory.Data,
        DataSensitivity = Sensitivity.Public,
        Service = "Godzilla")]
    public class TransferSettingsHIParameters : SerializableUsageLogging
    {
        [Obsolete("Do not use, needed for deserialization")]
        public TransferSettingsHIParameters()
        {
        }

        /// <summary>
        /// Only the instrument keys are cloned and anonymized. The connection status Sideable and
        /// the other values are stored as given.
        /// </summary>
        public TransferSettingsHIParameters(AdaptationModeType adaptationMode, Sideable<InstrumentKey> sourceInstrumentKeys, Sideable<InstrumentKey> targetInstrumentKeys, Sideable<ConnectInfo> targetDeviceConnectionStatus, int numberOfProgramsInSourceSession)
        {
            AdaptationMode = adaptationMode;
            SourceInstrumentKeys = sourceInstrumentKeys.Select(e => e.Clone().Anonymize());
            TargetInstrumentKeys = targetInstrumentKeys.Select(e => e.Clone().Anonymize());
            TargetDeviceConnectionStatus = targetDeviceConnectionStatus;
            NumberOfProgramsInSourceSession = numberOfProgramsInSourceSession;
        }

        /// <summary>
        /// StringEnumConverter writes the mode by its name rather than its numeric value, and reads
        /// it back by name.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public AdaptationModeType AdaptationMode { get; internal set; }

        /// <summary>
        /// These properties have internal setters, which the deserializer uses after the
        /// parameterless constructor because they carry JsonProperty.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        [JsonProperty]
        public Sideable<InstrumentKey> SourceInstrumentKeys { get; internal set; }

        [DataDictionary(ValidFrom = "20.2")]
        [JsonProperty]
        public Sideable<InstrumentKey> TargetInstrumentKeys { get; internal set; }

        [DataDictionary(ValidFrom = "20.2")]
        [JsonProperty]
        public Sideable<ConnectInfo> TargetDeviceConnectionStatus { get; internal set; }

        /// <summary>
        /// This is taken as given by the constructor. No range is checked here.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        [JsonProperty]
        public int NumberOfProgramsInSourceSession { get; internal set; }
    }
}
