/*
 * Pairs a session id with a delivery status as a serializable result.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;

[DataContract]
public class EvtenoInfo
{
    [DataMember]
    public string SessionId { get; set; }

    [DataMember]
    public EvtenoStatus EvtenoStatus { get; set; }
}
