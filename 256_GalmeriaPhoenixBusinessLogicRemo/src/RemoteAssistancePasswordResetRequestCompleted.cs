using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  /// <summary>
  /// The outcome of a password reset request, matched by request id.
  /// </summary>
  [DataContract]
  public class RemoteAssistancePasswordResetRequestCompleted {

    [DataMember(Order = 10)]
    public Guid RequestId { get; set; }

    [DataMember(Order = 20)]
    public RemoteAssistancePasswordResetResponseCode ResponseCode { get; set; }
  }
}
