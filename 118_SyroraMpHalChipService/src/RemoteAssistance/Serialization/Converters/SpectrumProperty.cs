/*
 * Wraps a spectrum of frequencies and values, which ObjectJsonConverter flattens into two rows.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class SpectrumProperty : PropertyBase
    {
        public Spectrum Value { get; set; }
    }

    public class Spectrum
    {
        public double[] Frequencies { get; set; }
        public double[] Values { get; set; }
    }
}
