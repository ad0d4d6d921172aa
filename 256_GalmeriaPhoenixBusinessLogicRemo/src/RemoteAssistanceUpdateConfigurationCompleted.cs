using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  /// <summary>
  /// The outcome of a remote assistance configuration update, matched by request id.
  /// </summary>
  [DataContract]
  public class RemoteAssistanceUpdateConfigurationCompleted {

    [DataMember(Order = 10)]
    public Guid RequestId { get; set; }

    [DataMember(Order = 20)]
    public bool IsSuccessful { get; set; }

    public RemoteAssistanceUpdateConfigurationCompleted(Guid requestId, bool isSuccessful) {
      RequestId = requestId;
      IsSuccessful = isSuccessful;
    }
  }
}
