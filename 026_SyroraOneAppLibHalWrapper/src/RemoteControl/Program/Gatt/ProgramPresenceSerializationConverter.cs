/*
 * Serializes ProgramPresence to JSON as the string of its member name and parses it back by name.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Gatt;

internal sealed class ProgramPresenceSerializationConverter : JsonConverter<ProgramPresence>
{
    public override ProgramPresence Read(ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        // A JSON null becomes an empty string, which Enum.Parse rejects with an ArgumentException,
        // as it does any name that is not a member.
        var enumAsString = reader.GetString() ?? string.Empty;
        return (ProgramPresence)Enum.Parse(typeof(ProgramPresence), enumAsString);
    }

    public override void Write(Utf8JsonWriter writer, ProgramPresence value, JsonSerializerOptions options)
    {
        var enumAsString = value.ToString();
        writer.WriteStringValue(enumAsString);
    }
}
