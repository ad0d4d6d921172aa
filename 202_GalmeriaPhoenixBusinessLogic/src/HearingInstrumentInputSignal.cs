/*
 * Extends an input signal with the signals at the front and rear microphone inlets of a hearing
 * instrument.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class HearingInstrumentInputSignal : InputSignal
    {
        [DataMember(Order = 10)]
        public AcousticalSignal MicInletFront { get; set; }

        [DataMember(Order = 20)]
        public AcousticalSignal MicInletRear { get; set; }

        public HearingInstrumentInputSignal()
        {
        }

        /// <summary>
        /// The inlet signals are assigned, not copied, so the new object and the source share them.
        /// </summary>
        public HearingInstrumentInputSignal(HearingInstrumentInputSignal other)
            : base(other)
        {
            MicInletFront = other.MicInletFront;
            MicInletRear = other.MicInletRear;
        }
    }
}
