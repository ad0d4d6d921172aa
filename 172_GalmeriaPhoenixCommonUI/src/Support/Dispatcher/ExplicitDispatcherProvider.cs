/*
 * Supplies a fixed dispatcher chosen by whoever constructs it, instead of one looked up from the
 * calling thread.
 */
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI.Support.Dispatcher
{
    public sealed class ExplicitDispatcherProvider : IDispatcherProvider
    {
        public ExplicitDispatcherProvider(System.Windows.Threading.Dispatcher dispatcher)
        {
            UnderlyingDispatcher = dispatcher;
        }

        public System.Windows.Threading.Dispatcher? UnderlyingDispatcher { get; }
    }
}
