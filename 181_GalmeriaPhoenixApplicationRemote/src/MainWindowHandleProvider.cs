/*
 * Exposes the native handle of the WPF application's main window. The handle is looked up on first
 * access and then reused, and the lookup is sent to the UI thread when it is called from another
 * thread.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;
using System;
using System.Windows;
using global::Galmeria.Phoenix.Composition;
using global::Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

[Export(typeof(IMainWindowHandleProvider), IsSingleton = true)]
public class MainWindowHandleProvider : IMainWindowHandleProvider
{
    public IntPtr MainWindowHandle => mainWindowHandle.Value;

    /// <summary>
    /// With PublicationOnly, concurrent first callers may each run the lookup, and the first result
    /// is the one kept. A lookup that throws is not cached, so the next access tries again.
    /// </summary>
    private readonly Lazy<IntPtr> mainWindowHandle = new(GetMainWindowHandle, System.Threading.LazyThreadSafetyMode.PublicationOnly);

    private static IntPtr GetMainWindowHandle()
    {
        if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
        {
            return System.Windows.Application.Current.Dispatcher.Invoke(() => GetHandle(System.Windows.Application.Current.MainWindow));
        }

        return GetHandle(System.Windows.Application.Current.MainWindow);
    }

    private static IntPtr GetHandle(System.Windows.Window window)
      => new System.Windows.Interop.WindowInteropHelper(window).Handle;
}
