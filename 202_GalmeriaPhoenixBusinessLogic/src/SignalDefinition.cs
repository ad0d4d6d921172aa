/*
 * Describes a stimulus by its type, its free-field angle and a numeric stimulus value.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    public class SignalDefinition
    {
        [DataMember(Order = 10)]
        public StimuliType StimuliType { get; set; }

        [DataMember(Order = 20)]
        public FreeFieldAngle FreeFieldAngle { get; set; }

        [DataMember(Order = 30)]
        public double Stimulus { get; set; }
    }
}
