/*
 * Fills an existing HIConfigurationChipCommand from a JSON payload whose first "Arguments" entry
 * holds WriteDetectInfo, FittingSystemData and AccessChip sections. Each section is found by a
 * fixed property path, and its raw JSON text goes to the supplied IHalDataSerializer for typed
 * deserialization. Chip parameters are then flattened into ChipEffectResult entries. The same
 * command instance is changed and returned.
 */
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;
using System.Linq;
using System.Text.Json;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    public static class HIConfigurationChipCommandDeserializer
    {
        public static HIConfigurationChipCommand DeserializeOld(string json, HIConfigurationChipCommand command, IHalDataSerializer halDataSerializer)
        {
            // Every GetProperty call and the [0] index below throw if their property or element is
            // absent, so the payload must carry every section even when a section's value is not
            // an object.
            JsonElement root = JsonDocument.Parse(json).RootElement;

            JsonElement detectInfoInputJsonElement = root.GetProperty("Arguments")[0].GetProperty("Value")
                .GetProperty("WriteDetectInfo").GetProperty("Input");
            // DetectInfo is deserialized only when Input is a JSON object; a null value or any
            // other kind leaves DetectInfo null.
            command.DetectInfo = detectInfoInputJsonElement.ValueKind == JsonValueKind.Object
                ? halDataSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(detectInfoInputJsonElement.ToString())
                : null;

            JsonElement hiidDataJsonElement = root.GetProperty("Arguments")[0].GetProperty("Value")
                .GetProperty("WriteDetectInfo").GetProperty("HiidData");
            // The remaining fields, apart from the fitting-system data and checksum, are gated on the
            // DetectInfo input being an object, not on their own element's kind.
            command.HiidData = detectInfoInputJsonElement.ValueKind == JsonValueKind.Object
                ? halDataSerializer.Deserialize<HiidData>(hiidDataJsonElement.ToString())
                : null;

            JsonElement fittingSystemDataInputJsonElement = root.GetProperty("Arguments")[0].GetProperty("Value")
                .GetProperty("FittingSystemData").GetProperty("Input");
            command.FittingSystemDataInfo = fittingSystemDataInputJsonElement.ValueKind == JsonValueKind.Object
                ? halDataSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(fittingSystemDataInputJsonElement.ToString())
                : null;

            JsonElement checkSumJsonElement = root.GetProperty("Arguments")[0].GetProperty("Value")
                .GetProperty("FittingSystemData").GetProperty("Checksum");
            // The checksum is read only when the FittingSystemData input is an object, and 0 is
            // used otherwise; GetUInt16 throws if the value is not a number in the range 0 to
            // 65535.
            command.FittingSystemDataCheckSum = fittingSystemDataInputJsonElement.ValueKind == JsonValueKind.Object
                ? checkSumJsonElement.GetUInt16()
                : (ushort)0;

            JsonElement chipEffectDataJsonElement = root.GetProperty("Arguments")[0].GetProperty("Value")
                .GetProperty("AccessChip").GetProperty("ChipParameters");
            // This follows the DetectInfo input's kind, not FittingSystemData, so chip parameters
            // are dropped whenever DetectInfo is not an object.
            var chipParams = detectInfoInputJsonElement.ValueKind == JsonValueKind.Object
                ? halDataSerializer.Deserialize<System.Collections.Generic.IEnumerable<ChipParameter>>(chipEffectDataJsonElement.ToString())
                : null;

            // Each parameter yields exactly one effect, so three parameters give three
            // ChipEffectInfo entries.
            command.ChipEffectInfo = chipParams != null ? chipParams.SelectMany(ConvertToChipEffectResult).ToList() : null;

            return command;
        }

        /// <summary>
        /// Wraps the single mapped effect in a list so the method fits SelectMany. Path becomes
        /// Name, and Region is always null.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ChipEffectResult> ConvertToChipEffectResult(ChipParameter parameter)
        {
            var effects = new System.Collections.Generic.List<ChipEffectResult>();

            var effect = new ChipEffectResult
            {
                Name = parameter.Path,
                ParameterType = parameter.ParameterType,
                Region = null,
                Scope = parameter.Scope,
                ScopeRecord = parameter.ScopeRecord,
                Value = parameter.Value
            };

            effects.Add(effect);

            return effects;
        }
    }

}
