using System.Windows;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Brings the application's main window to the front (restored first when minimized), on the UI thread.
	/// </summary>
	[Export(typeof(IBringApplicationToFront), IsSingleton = true)]
	public sealed class BringApplicationToFront : IBringApplicationToFront
	{
		public void RequestApplicationToForeground()
		{
			var application = System.Windows.Application.Current;
			application?.Dispatcher.Invoke(() =>
			{
				var mainWindow = application.MainWindow;
				if (mainWindow == null)
				{
					return;
				}

				if (mainWindow.WindowState == WindowState.Minimized)
				{
					mainWindow.WindowState = WindowState.Normal;
				}

				mainWindow.Activate();
			});
		}
	}
}
