/*
 * Serializable data contract naming the sides and program slots that a feedback limit operation
 * applies to.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    [DataContract]
    public class ActionScope
    {
        [DataMember]
        public StrictSide[] Sides
        {
            get;
            set;
        }

        [DataMember]
        public ProgramSlot[] Programs
        {
            get;
            set;
        }
    }
}
