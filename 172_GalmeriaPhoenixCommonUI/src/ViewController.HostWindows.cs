using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// The views shown in a window of their own: a view whose factory names a host window (an IPhoenixWindow export, e.g.
	/// the remote-assistance window) is the content of a new window of that name, made by the host window factory and
	/// shown beside the shell. The window closes with the view, and the view with the window.
	/// </summary>
	public sealed partial class ViewController
	{
		private readonly IHostWindowFactory hostWindowFactory = new HostWindowFactory();

		/// <summary>The host windows open, by the view each shows.</summary>
		private readonly Dictionary<IView, IPhoenixWindow> hostWindows = new Dictionary<IView, IPhoenixWindow>();

		private void ShowInHostWindow(string viewName, IViewFactory factory, string regionName, string[] applicationState, object state)
		{
			IView view;
			IPhoenixWindow window;
			lock (sync)
			{
				view = hostWindows.Keys.FirstOrDefault(v => v.Name == viewName);
				window = view == null ? null : hostWindows[view];
			}

			if (window != null)
			{
				// A view of that name is shown already: its window comes to the front.
				window.Activate();
			}
			else
			{
				var locale = CultureInfo.CurrentUICulture.Name;
				view = factory.Constructor(viewName, state, locale);
				view.Name ??= viewName;
				view.ViewModel?.Initialize(state, locale);
				window = hostWindowFactory.CreateHostByName(factory.HostViewName);
				window.Content = view;
				lock (sync)
				{
					hostWindows[view] = window;
				}

				EventHandler closeWindow = (sender, args) => window.Close();
				if (view.ViewModel != null)
				{
					view.ViewModel.Closed += closeWindow;
				}

				window.Closed += (sender, args) => OnHostWindowClosed(view, window, regionName, closeWindow);
				SetActive(view, true);
				window.Show();
			}

			this.Log().Debug($"View {viewName} shown in its window {factory.HostViewName}");
			eventAggregator.Publish(new AfterNewViewActivated { ViewName = viewName, ApplicationState = applicationState, View = view });
		}

		private bool IsInHostWindow(string viewName)
		{
			lock (sync)
			{
				return hostWindows.Keys.Any(v => v.Name == viewName);
			}
		}

		/// <summary>
		/// Closes the windows of the views of the given name (of every view for null); each window's Closed handler closes
		/// its view.
		/// </summary>
		private void CloseHostWindows(string viewName)
		{
			List<IPhoenixWindow> windows;
			lock (sync)
			{
				windows = hostWindows.Where(e => viewName == null || e.Key.Name == viewName).Select(e => e.Value).ToList();
			}

			foreach (var window in windows)
			{
				window.Close();
			}
		}

		private void OnHostWindowClosed(IView view, IPhoenixWindow window, string regionName, EventHandler closeWindow)
		{
			lock (sync)
			{
				hostWindows.Remove(view);
			}

			window.Content = null;
			SetActive(view, false);
			eventAggregator.Publish(new ViewDeactivatedEvent(view.Name, regionName));
			if (view.ViewModel != null)
			{
				view.ViewModel.Closed -= closeWindow;
				view.ViewModel.CleanupAfterClosing();
			}

			this.Log().Debug($"View {view.Name} closed with its window");
		}
	}
}
