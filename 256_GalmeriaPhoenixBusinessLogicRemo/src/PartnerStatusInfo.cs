/*
 * Mutable holder for one partner ConnectionStatus, which defaults to NotSet (0).
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  public class PartnerStatusInfo {
    public ConnectionStatus PartnerStatus { get; set; }
  }
}
