/*
 * Serializable wrapper for a single SendMessageResponseErrorType, built with or without one. The
 * parameterless constructor leaves ErrorType at that enum's default value.
 */
using System.Runtime.Serialization;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {
  [DataContract]
  public class SendMessageResponseErrorResult {

    public SendMessageResponseErrorResult() { }

    public SendMessageResponseErrorResult(SendMessageResponseErrorType errorType) {
      ErrorType = errorType;
    }

    [DataMember]
    public SendMessageResponseErrorType ErrorType { get; set; }
  }
}
