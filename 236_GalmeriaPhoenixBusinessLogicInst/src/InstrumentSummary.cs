/*
 * Wraps one instrument key for data contract transfer. Clone makes a memberwise copy and then
 * clones the key, and a null key stays null.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class InstrumentSummary
    {
        [DataMember]
        public InstrumentKey Instrument { get; set; }

        public InstrumentSummary Clone()
        {
            var clone = (InstrumentSummary)MemberwiseClone();

            clone.Instrument = this.Instrument?.Clone();

            return clone;
        }
    }
}
