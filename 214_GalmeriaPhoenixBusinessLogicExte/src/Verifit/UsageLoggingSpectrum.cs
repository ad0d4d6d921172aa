/*
 * Usage-logging data shape that takes a spectrum's frequency and value arrays. A null spectrum
 * leaves both properties null.
 */
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public class UsageLoggingSpectrum
    {
        public UsageLoggingSpectrum(Spectrum spectrum)
        {
            this.Frequencies = spectrum?.Frequencies;
            this.Values = spectrum?.Values;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public double[] Frequencies { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public double[] Values { get; }
    }
}
