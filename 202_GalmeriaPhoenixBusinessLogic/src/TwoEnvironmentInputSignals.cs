/*
 * Holds the hearing instrument input signal together with the input signals of two environments,
 * for data contract serialization.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class TwoEnvironmentInputSignals
    {
        [DataMember(Order = 10)]
        public HearingInstrumentInputSignal HIInputSignal { get; set; }

        [DataMember(Order = 20)]
        public InputSignal InputSignal1 { get; set; }

        [DataMember(Order = 30)]
        public InputSignal InputSignal2 { get; set; }

        public TwoEnvironmentInputSignals()
        {

        }

        /// <summary>
        /// Only references are copied, so all three signals stay shared with other.
        /// </summary>
        public TwoEnvironmentInputSignals(TwoEnvironmentInputSignals other)
        {
            HIInputSignal = other.HIInputSignal;
            InputSignal1 = other.InputSignal1;
            InputSignal2 = other.InputSignal2;
        }
    }
}
