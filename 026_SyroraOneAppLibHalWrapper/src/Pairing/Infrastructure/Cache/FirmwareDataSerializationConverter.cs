/*
 * Maps the IFirmwareData interface to the concrete DetectedFirmwareData for JSON. Reads
 * deserialize straight into that class, and writes first copy any implementation into it with
 * FromInterface. The nested calls reuse options but target the concrete type, so this converter is
 * not invoked again.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

internal sealed class FirmwareDataSerializationConverter : JsonConverter<IFirmwareData>
{
    public override IFirmwareData? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var detectedFirmwareData = JsonSerializer.Deserialize<DetectedFirmwareData>(ref reader, options);
        return detectedFirmwareData;
    }

    public override void Write(Utf8JsonWriter writer, IFirmwareData value, JsonSerializerOptions options)
    {
        var instrument = DetectedFirmwareData.FromInterface(value);
        JsonSerializer.Serialize(writer, instrument, options);
    }
}
