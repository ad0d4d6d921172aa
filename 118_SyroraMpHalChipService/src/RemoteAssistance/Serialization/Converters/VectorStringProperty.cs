/*
 * Holds a string array read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class VectorStringProperty : PropertyBase
    {
        public string[] Value { get; set; }
    }
}
