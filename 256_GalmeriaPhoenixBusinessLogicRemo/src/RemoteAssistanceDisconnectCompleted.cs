/*
 * Serializable message naming the Guid request id of a completed disconnect; RequestId is written
 * with DataMember Order 10.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  [DataContract]
  public class RemoteAssistanceDisconnectCompleted {

    [DataMember(Order = 10)]
    public Guid RequestId { get; set; }

    public RemoteAssistanceDisconnectCompleted(Guid requestId) {
      RequestId = requestId;
    }
  }
}
