/*
 * Creates the status, message-timeout and show-message-delay timers, each from a duration in
 * milliseconds.
 */
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ConnectStatusIndicator
{
    public interface IConnectStatusIndicatorTimerFactory
    {
        ITimer CreateStatusTimer(int milliseconds);

        ITimer CreateMessageTimeoutTimer(int milliseconds);

        ITimer CreateShowMessageDelayTimer(int milliseconds);
    }
}
