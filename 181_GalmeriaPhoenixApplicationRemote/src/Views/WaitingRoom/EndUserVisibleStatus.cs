/*
 * Online and Offline are aliases of Connected and NotConnected; RegionMismatch has no alias.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.WaitingRoom;

public enum EndUserVisibleStatus
{
    Connected,
    NotConnected,
    RegionMismatch,
    Online = Connected,
    Offline = NotConnected
}
