/*
 * Holds a jagged int matrix that ObjectJsonConverter returns as its value.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class MatrixIntProperty : PropertyBase
    {
        public int[][] Value { get; set; }
    }
}
