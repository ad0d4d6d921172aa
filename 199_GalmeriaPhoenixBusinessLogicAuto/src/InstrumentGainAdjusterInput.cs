/*
 * Serializable data-contract implementation of IInstrumentGainAdjusterInput, with setters so
 * callers can fill in the Ltass, the target and the side.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    [DataContract]
    public class InstrumentGainAdjusterInput : IInstrumentGainAdjusterInput
    {
        [DataMember]
        public Spectrum Ltass { get; set; }

        [DataMember]
        public Spectrum Target { get; set; }

        [DataMember]
        public StrictSide Side { get; set; }
    }
}
