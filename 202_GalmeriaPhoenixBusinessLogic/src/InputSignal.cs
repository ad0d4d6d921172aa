/*
 * Groups a main input and an other input for data contract serialization, each with its source,
 * its acoustical signal and the signal definition it came from.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class InputSignal
    {
        [DataMember(Order = 10)]
        public InputSource MainSource { get; set; }

        [DataMember(Order = 20)]
        public InputSource OtherSource { get; set; }

        [DataMember(Order = 30)]
        public AcousticalSignal MainSignal { get; set; }

        [DataMember(Order = 40)]
        public AcousticalSignal OtherSignal { get; set; }

        [DataMember(Order = 50)]
        public SignalDefinition OriginMainSignalDefinition { get; set; }

        [DataMember(Order = 60)]
        public SignalDefinition OriginOtherSignalDefinition { get; set; }

        public InputSignal()
        {
        }

        /// <summary>
        /// Each member is copied by assignment, so the signals and definitions are shared with
        /// other, not duplicated; changing one through the copy changes it in the source too.
        /// </summary>
        public InputSignal(InputSignal other)
        {
            MainSignal = other.MainSignal;
            MainSource = other.MainSource;
            OriginMainSignalDefinition = other.OriginMainSignalDefinition;
            OtherSignal = other.OtherSignal;
            OtherSource = other.OtherSource;
            OriginOtherSignalDefinition = other.OriginOtherSignalDefinition;
        }
    }
}
