using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Finds the application's windows (the WPF application's windows; the main window is the root) and raises native
    /// windows through the Win32 window functions.
    /// </summary>
    [Export(typeof(IWindowInteroperabilityHelper), IsSingleton = true)]
    public class WindowInteroperabilityHelper : IWindowInteroperabilityHelper
    {
        public IntPtr AppWindowHandle => OnApplicationThread(() => System.Windows.Application.Current?.MainWindow is { } main ? new WindowInteropHelper(main).Handle : IntPtr.Zero);

        public IPhoenixWindow[] FindAllWindows() =>
            OnApplicationThread(() => System.Windows.Application.Current?.Windows.OfType<IPhoenixWindow>().ToArray() ?? Array.Empty<IPhoenixWindow>());

        public IPhoenixWindow FindRootWindow() => OnApplicationThread(() => System.Windows.Application.Current?.MainWindow as IPhoenixWindow);

        /// <summary>
        /// The window of the given threads that is active there comes to the front; when none is, the application's window.
        /// </summary>
        public void MoveActiveOrAppWindowToForeground(IEnumerable<IntPtr> activeThreadIds)
        {
            var active = activeThreadIds.Select(NativeMethods.GetActiveWindowOfThread).FirstOrDefault(handle => handle != IntPtr.Zero);
            NativeMethods.SetForegroundWindow(active != IntPtr.Zero ? active : AppWindowHandle);
        }

        public void CenterWindowToMain(IPhoenixWindow target)
        {
            var main = FindRootWindow();
            if (main == null || ReferenceEquals(main, target))
            {
                return;
            }

            var (left, top, width, height) = main.Dispatcher.Invoke(() => (main.Left, main.Top, main.ActualWidth, main.ActualHeight));
            target.Dispatcher.Invoke(() =>
            {
                target.Left = left + (width - target.ActualWidth) / 2;
                target.Top = top + (height - target.ActualHeight) / 2;
            });
        }

        public void BringWindowToFrontByTitleAndKeepItOnTop(params string[] windowTitles)
        {
            foreach (var handle in windowTitles.Select(title => NativeMethods.FindWindow(null, title)).Where(handle => handle != IntPtr.Zero))
            {
                NativeMethods.KeepOnTop(handle);
            }
        }

        /// <summary>
        /// The sign-in (B2C) window is the identity client's window over the application's window (its parent window):
        /// the visible windows the application's window owns that are none of the application's own WPF windows.
        /// </summary>
        public void BringB2CToFront()
        {
            var appWindow = AppWindowHandle;
            if (appWindow == IntPtr.Zero)
            {
                return;
            }

            var own = OnApplicationThread(() => System.Windows.Application.Current.Windows.OfType<Window>().Select(w => new WindowInteropHelper(w).Handle).ToList());
            foreach (var handle in NativeMethods.OwnedWindows(appWindow).Where(handle => !own.Contains(handle)))
            {
                NativeMethods.KeepOnTop(handle);
            }
        }

        private static T OnApplicationThread<T>(Func<T> read)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? read() : dispatcher.Invoke(read);
        }
    }
}
