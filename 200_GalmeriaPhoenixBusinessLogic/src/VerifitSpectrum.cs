/*
 * Session data contract for one Verifit spectrum: its type, an optional spectrum, and optional
 * aided and unaided SII values, tagged non-PII and valid from 20.2.
 */
using System;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataDictionary(DataSensitivity = Sensitivity.NonPii, Type = "Data", Service = "Godzilla")]
    [System.Runtime.Serialization.DataContract, SessionDataContract]
    public class VerifitSpectrum
    {
        [System.Runtime.Serialization.DataMember, DataDictionary(ValidFrom = "20.2")]
        public VerifitSpectrumType SpectrumType { get; set; }
        [System.Runtime.Serialization.DataMember, DataDictionary(ValidFrom = "20.2")]
        public Spectrum? Spectrum { get; set; }
        [System.Runtime.Serialization.DataMember, DataDictionary(ValidFrom = "20.2")]
        public double? AidedSii { get; set; }
        [System.Runtime.Serialization.DataMember, DataDictionary(ValidFrom = "20.2")]
        public double? UnaidedSii { get; set; }

        /// <summary>
        /// Takes Spectrum through Spectrum.Copy, keeping null as null. The spectrum type and the
        /// nullable SII doubles are copied by value.
        /// </summary>
        public VerifitSpectrum Copy()
        {
            var verifitSpectrum = new VerifitSpectrum
            {
                SpectrumType = this.SpectrumType,
                Spectrum = this.Spectrum?.Copy(),
                AidedSii = this.AidedSii,
                UnaidedSii = this.UnaidedSii
            };

            return verifitSpectrum;
        }
    }
}
