/*
 * Data-contract response for a connection attempt, carrying a status, description, connection id
 * and an ErrorCondition; all four properties stay publicly settable after construction.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    [DataContract]
    public class MediumConnectionResponse
    {
        /// <summary>
        /// errorCondition defaults to ErrorCondition.Undefined, so callers can omit it.
        /// </summary>
        public MediumConnectionResponse(MediumConnectionResponseStatus status, string description, string connectionId, ErrorCondition errorCondition = ErrorCondition.Undefined)
        {
            this.Status = status;
            this.StatusDescription = description;
            this.ConnectionId = connectionId;
            this.ErrorCondition = errorCondition;
        }

        [DataMember]
        public MediumConnectionResponseStatus Status { get; set; }

        [DataMember]
        public string StatusDescription { get; set; }

        [DataMember]
        public string ConnectionId { get; set; }

        [DataMember]
        public ErrorCondition ErrorCondition { get; set; }
    }
}
