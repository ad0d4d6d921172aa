/*
 * Data element for the data-collected event. It pairs a side and an input level, both plain
 * strings, with three spectra named Ltass, Percentile30 and Percentile99. Nothing here checks the
 * values that callers assign.
 */
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public class VerifitLoggingData
    {
        [DataDictionary(ValidFrom = "21.2")]
        public string Side { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public string InputLevel { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Ltass { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Percentile30 { get; set; }

        [DataDictionary(ValidFrom = "21.2")]
        public UsageLoggingSpectrum Percentile99 { get; set; }
    }
}
