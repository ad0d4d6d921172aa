/*
 * Hands out timers for the connect status indicator through MEF export. Each of the three methods
 * turns its millisecond count into a TimeSpan and asks the timer provider for a new dispatcher
 * timer, so they behave the same and differ only in name. The provider is lazy and is resolved on
 * the first call, not at construction.
 */
using System;

using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ConnectStatusIndicator;

namespace Galmeria.Phoenix.GenieViews.Connection.ConnectStatusIndicator
{
    [Export(typeof(IConnectStatusIndicatorTimerFactory))]
    public class ConnectStatusIndicatorTimerFactory : IConnectStatusIndicatorTimerFactory
    {
        private readonly Lazy<ITimerProvider> timerProvider;

        [ImportingConstructor]
        public ConnectStatusIndicatorTimerFactory(Lazy<ITimerProvider> timerProvider)
        {
            this.timerProvider = timerProvider;
        }

        public ITimer CreateStatusTimer(int milliseconds)
        {
            // The count is taken as milliseconds, so 1500 yields a 1.5 second interval.
            return timerProvider.Value.CreateDispatcherTimer(TimeSpan.FromMilliseconds(milliseconds));
        }

        public ITimer CreateMessageTimeoutTimer(int milliseconds)
        {
            return timerProvider.Value.CreateDispatcherTimer(TimeSpan.FromMilliseconds(milliseconds));
        }

        public ITimer CreateShowMessageDelayTimer(int milliseconds)
        {
            return timerProvider.Value.CreateDispatcherTimer(TimeSpan.FromMilliseconds(milliseconds));
        }
    }
}
