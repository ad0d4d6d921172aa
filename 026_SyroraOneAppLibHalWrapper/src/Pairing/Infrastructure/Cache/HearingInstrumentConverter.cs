/*
 * Lets JSON hold IHearingInstrument values by reading them as DetectedHearingInstrument and
 * writing only values that already are that class.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class HearingInstrumentConverter : JsonConverter<IHearingInstrument>
{
    public override IHearingInstrument? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var detectedInstrument = JsonSerializer.Deserialize<DetectedHearingInstrument>(ref reader, options);
        return detectedInstrument;
    }

    public override void Write(Utf8JsonWriter writer, IHearingInstrument value, JsonSerializerOptions options)
    {
        // Unlike the firmware and identification converters, there is no conversion step here. Any
        // other IHearingInstrument implementation makes Write throw InvalidOperationException,
        // which aborts the whole serialization.
        var instrument = value as DetectedHearingInstrument;
        if (instrument is not null)
        {
            JsonSerializer.Serialize(writer, instrument, options);
        }
        else
        {
            throw new InvalidOperationException("The provided HearingInstrument is unknown format");
        }
    }
}
