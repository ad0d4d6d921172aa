// Stand-in for WPF's System.Windows.Application (PresentationFramework): only the members the project calls.
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The program's user-interface host: one per process, created on the user-interface thread, whose dispatcher it keeps.
    /// Nothing creates it in the plain builds except a host that stands in for the WPF program.
    /// </summary>
    public class Application
    {
        private static readonly object Sync = new object();

        public Application()
        {
            lock (Sync)
            {
                if (Current != null)
                {
                    throw new InvalidOperationException("Cannot create more than one System.Windows.Application instance in the same AppDomain.");
                }

                Dispatcher = Dispatcher.CurrentDispatcher;
                Current = this;
            }
        }

        public static Application Current { get; private set; }

        public Dispatcher Dispatcher { get; }

        /// <summary>The application's main window (set by the host that shows it).</summary>
        public Window MainWindow { get; set; }
    }
}
