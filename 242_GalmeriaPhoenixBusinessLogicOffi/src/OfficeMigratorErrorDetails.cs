using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// One error of a client migration: its type, message and the session it concerns.
    /// </summary>
    [DataContract]
    public class OfficeMigratorErrorDetails
    {
        [DataMember]
        public OfficeMigratorErrorType ErrorType { get; set; }

        [DataMember]
        public OfficeSessionId SessionId { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public DateTime SessionDate { get; set; }
    }
}
