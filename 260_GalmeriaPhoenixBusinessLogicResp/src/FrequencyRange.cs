/*
 * A serializable pair of double bounds giving an upper and a lower frequency limit.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    [DataContract]
    public class FrequencyRange
    {
        [DataMember]
        public double UpperLimit { get; set; }

        [DataMember]
        public double LowerLimit { get; set; }
    }
}
