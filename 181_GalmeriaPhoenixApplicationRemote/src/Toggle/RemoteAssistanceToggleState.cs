/*
 * Remote assistance toggle states; Off is the zero default value.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

public enum RemoteAssistanceToggleState
{
    Off,
    Initializing,
    On,
    UIStateOff
}
