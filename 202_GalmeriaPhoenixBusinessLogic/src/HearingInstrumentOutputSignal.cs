/*
 * An acoustical signal that also keeps the hearing instrument input it was produced from; the copy
 * constructor copies the curve through the base and shares that input reference.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{

    [DataContract]
    public class HearingInstrumentOutputSignal : AcousticalSignal
    {
        [DataMember(Order = 10)]
        public HearingInstrumentInputSignal InputSignal { get; set; }

        public HearingInstrumentOutputSignal()
        {
        }

        public HearingInstrumentOutputSignal(HearingInstrumentOutputSignal other) : 
            base(other)
        {
            InputSignal = other.InputSignal;
        }
    }
}
