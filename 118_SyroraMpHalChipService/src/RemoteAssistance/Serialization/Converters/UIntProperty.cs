/*
 * Holds a uint read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class UIntProperty : PropertyBase
    {
        public uint Value { get; set; }
    }
}
