/*
 * Maps the IIdentificationData interface to DetectedInstrumentIdentificationData for JSON. Writes
 * first copy any implementation into the concrete class with FromInterface, and reads always yield
 * that class. Passing options on keeps the other registered converters active for nested members.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

internal sealed class IdentificationDataSerializationConverter : JsonConverter<IIdentificationData>
{
    public override IIdentificationData? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var identification = JsonSerializer.Deserialize<DetectedInstrumentIdentificationData>(ref reader, options);
        return identification;
    }

    public override void Write(Utf8JsonWriter writer, IIdentificationData value,
        JsonSerializerOptions options)
    {
        var identificationData = DetectedInstrumentIdentificationData.FromInterface(value);
        JsonSerializer.Serialize(writer, identificationData, options);
    }
}
