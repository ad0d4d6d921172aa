/*
 * Mutable holder for one DetectionResult, which defaults to Empty (0).
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  public class DetectionResultInfo {
    public DetectionResult DetectionResult { get; set; }
  }
}
