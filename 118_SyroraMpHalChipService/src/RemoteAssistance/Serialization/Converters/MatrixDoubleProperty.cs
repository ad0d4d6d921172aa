/*
 * Holds a jagged double matrix that ObjectJsonConverter returns as its value.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class MatrixDoubleProperty : PropertyBase
    {
        public double[][] Value { get; set; }
    }
}
