/*
 * Numbered connection states for a partner; Online equals Connected, and Connecting is 4.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  public enum ConnectionStatus {

    NotSet,

    Connected,

    Disconnected,

    Unstable,
    NotStarted = 200,
    Online = Connected,
    Connecting = 4
  }
}
