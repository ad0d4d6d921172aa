using System;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base of the view models whose views run on a UI thread of their own (windows shown through the
    /// "NewUIThreadPopupHandler"): UiSynchronizationContext runs actions on the thread that created the view model,
    /// not on the application's main UI thread.
    /// </summary>
    public abstract class NewUiThreadViewModelBase : PhoenixViewModelBase
    {
        protected NewUiThreadViewModelBase(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            UiSynchronizationContext = new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher);
        }

        protected IUiSynchronizationContext UiSynchronizationContext { get; }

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
