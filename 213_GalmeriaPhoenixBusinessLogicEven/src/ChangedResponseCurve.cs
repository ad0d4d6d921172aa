/*
 * Serializable payload naming a changed curve type and the program slots it affects.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.EventBroker
{
    [DataContract]
    public class ChangedResponseCurve
    {
        [DataMember]
        public CurveType CurveType { get; set; }

        /// <summary>
        /// The property is not initialized, so it stays null unless the sender sets it.
        /// </summary>
        [DataMember]
        public ProgramSlot[] Programs { get; set; }
    }
}
