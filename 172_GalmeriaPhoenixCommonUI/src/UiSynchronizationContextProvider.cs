using System;
using System.Windows.Threading;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The UI synchronization context of the application: actions run on the dispatcher of the thread that created the
    /// provider (the container creates this singleton on the UI thread during the start).
    /// </summary>
    [Export(typeof(IProvideUiSynchronizationContext), IsSingleton = true)]
    public sealed class UiSynchronizationContextProvider : IProvideUiSynchronizationContext
    {
        public UiSynchronizationContextProvider()
        {
            SynchronizationContext = new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher);
        }

        public IUiSynchronizationContext SynchronizationContext { get; }

        private sealed class DispatcherSynchronizationContext : IUiSynchronizationContext
        {
            private readonly Dispatcher dispatcher;

            public DispatcherSynchronizationContext(Dispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public void Post(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
            {
                dispatcher.BeginInvoke(action, priority);
            }

            public void Send(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
            {
                dispatcher.BeginInvoke(action, priority).Wait();
            }
        }
    }
}
