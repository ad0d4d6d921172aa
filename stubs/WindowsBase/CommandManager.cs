// Stand-in for WPF's System.Windows.Input.CommandManager (PresentationCore): only the members the project calls.
using System.Windows.Threading;

namespace System.Windows.Input
{
    /// <summary>Tells the commands to query again whether they can execute.</summary>
    public sealed class CommandManager
    {
        private CommandManager()
        {
        }

        public static event EventHandler RequerySuggested;

        /// <summary>Raises <see cref="RequerySuggested"/> on the calling thread's dispatcher, when that dispatcher next runs.</summary>
        public static void InvalidateRequerySuggested()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => RequerySuggested?.Invoke(null, EventArgs.Empty)), DispatcherPriority.Background);
        }
    }
}
