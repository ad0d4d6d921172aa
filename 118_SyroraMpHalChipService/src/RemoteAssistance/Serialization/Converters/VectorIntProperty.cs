/*
 * Holds an int array read from a typed property object by ObjectJsonConverter.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class VectorIntProperty : PropertyBase
    {
        public int[] Value { get; set; }
    }
}
