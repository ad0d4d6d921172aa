/*
 * A serializable group of stimulus types that share one minimum and one maximum stimulus value.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    [DataContract]
    public class StimulusTypeNode
    {
        public StimulusTypeNode()
        { }

        /// <summary>
        /// Clones the Values array, so the copy and the source do not share it. A null other or
        /// other.Values throws NullReferenceException.
        /// </summary>
        public StimulusTypeNode(StimulusTypeNode other)
        {
            Values = (StimuliType[])other.Values.Clone();
            MinStimulus = other.MinStimulus;
            MaxStimulus = other.MaxStimulus;
        }

        [DataMember]
        public StimuliType[] Values { get; set; }

        [DataMember]
        public double MinStimulus { get; set; }

        [DataMember]
        public double MaxStimulus { get; set; }
    }
}
