/*
 * Detection outcome codes, implicitly numbered 0 through 6 in declaration order.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  public enum DetectionResult {
    Empty,

    Successful,

    DetectionFailed,

    IncompleteInstruments,

    Periodic,

    NoAction,

    Completed
  }
}
