/*
 * Exposes the running WPF application's main window as an IPhoenixWindow; a null window passes
 * through, while a window of another type makes the cast throw.
 */
using System.Windows;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Shell
{
    [Export(typeof(IMainWindowProvider), IsSingleton = true)]
    public class MainWindowProvider : IMainWindowProvider
    {
        public IPhoenixWindow? MainWindow => (IPhoenixWindow)System.Windows.Application.Current.MainWindow;
    }
}
