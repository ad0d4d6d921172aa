/*
 * Holds a double read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class DoubleProperty : PropertyBase
    {
        public double Value { get; set; }
    }
}
