/*
 * Picks a dispatcher for the calling code: on an STA thread that already has a dispatcher it
 * returns that one, and in every other case, including MTA threads, it falls back to the
 * application's dispatcher.
 */
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Dispatcher
{
    [Export(typeof(IDispatcherProvider), IsSingleton = false)]
    public sealed class CallingThreadDispatcherProvider : IDispatcherProvider
    {
        public System.Windows.Threading.Dispatcher? UnderlyingDispatcher =>
            Thread.CurrentThread.GetApartmentState() == ApartmentState.STA
                ? System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread)
                    ?? System.Windows.Application.Current.Dispatcher
                : System.Windows.Application.Current.Dispatcher;
    }
}
