/*
 * Usage-logging record holding the source and target instrument keys of a settings transfer. Each
 * key is passed through Clone and Anonymize when the record is built, and it is serialized to JSON
 * through the base class.
 */
using System;
using Newtonsoft.Json;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.DataDictionary;


namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
    [Serializable]
    [DataDictionary(
        Type = DataDictionaryCategory.Data,
        DataSensitivity = Sensitivity.Public,
        Service = "Godzilla")]
    public class SourceAndTargetInstrumentParameters : SerializableUsageLogging
    {
        [Obsolete("Do not use, needed only for (de)serialization")]
        public SourceAndTargetInstrumentParameters() { }

        /// <summary>
        /// Select is applied per side, so whatever sides are present in each argument carry over
        /// into the stored Sideable.
        /// </summary>
        public SourceAndTargetInstrumentParameters(Sideable<InstrumentKey> sourceInstrumentKeys, Sideable<InstrumentKey> targetInstrumentKeys)
        {
            SourceInstrumentKeys = sourceInstrumentKeys.Select(e => e.Clone().Anonymize());
            TargetInstrumentKeys = targetInstrumentKeys.Select(e => e.Clone().Anonymize());
        }

        [DataDictionary(ValidFrom = "20.2")]
        [JsonProperty]
        public Sideable<InstrumentKey> SourceInstrumentKeys { get; internal set; }

        [DataDictionary(ValidFrom = "20.2")]
        [JsonProperty]
        public Sideable<InstrumentKey> TargetInstrumentKeys { get; internal set; }
    }
}
