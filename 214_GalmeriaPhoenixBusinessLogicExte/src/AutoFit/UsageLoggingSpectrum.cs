/*
 * Holds a spectrum's frequency and value arrays as read-only properties for usage logging; a null
 * spectrum gives null for both instead of throwing.
 */
using System;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public class UsageLoggingSpectrum
    {
        public UsageLoggingSpectrum(Spectrum spectrum)
        {
            this.Frequencies = spectrum?.Frequencies;
            this.Values = spectrum?.Values;
        }

        [DataDictionary(ValidFrom = "21.2")]
        public double[] Frequencies { get; }

        [DataDictionary(ValidFrom = "21.2")]
        public double[] Values { get; }
    }
}
