/*
 * Holds a boolean read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class BooleanProperty : PropertyBase
    {
        public bool Value { get; set; }
    }
}
