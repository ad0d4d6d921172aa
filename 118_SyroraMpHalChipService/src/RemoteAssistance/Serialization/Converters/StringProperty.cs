/*
 * Holds a string read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class StringProperty : PropertyBase
    {
        public string? Value { get; set; }
    }
}
