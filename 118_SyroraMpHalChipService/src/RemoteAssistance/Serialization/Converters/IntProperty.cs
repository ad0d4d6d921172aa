/*
 * Holds an int read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class IntProperty : PropertyBase
    {
        public int Value { get; set; }
    }
}
