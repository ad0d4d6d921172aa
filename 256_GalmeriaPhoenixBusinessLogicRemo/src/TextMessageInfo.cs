/*
 * Mutable pair of a message text and the DateTime it was received.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  public class TextMessageInfo {
    public string Message { get; set; }

    public DateTime ReceiveDate { get; set; }
  }
}
