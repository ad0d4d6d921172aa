using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;
using Prism;
using Prism.Regions;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Shows the application's named views in the shell's regions: a view is created by the factory its module registered
	/// in the view factory catalog and shown in the region the factory (or the region resolver) names, where it takes the
	/// place of the view active there. Keeps the active views in the order they were activated (the last one on top) and
	/// publishes the activation events. The Windows build shows a view whose factory names a host window in a window of
	/// its own instead (ViewController.HostWindows.cs).
	/// </summary>
	[Export(new[] { typeof(IViewController), typeof(IActiveViewProvider), typeof(IUserInteractionController) }, IsSingleton = true)]
	public sealed partial class ViewController : IViewController, IActiveViewProvider, ILoggable
	{
		private readonly object sync = new object();
		private readonly IViewFactoryCatalog viewFactoryCatalog;
		private readonly IPhoenixRegionManager regionManager;
		private readonly IEventAggregator eventAggregator;
		private readonly Lazy<IConfirmationController> confirmationController;

		/// <summary>The active views, first activated first.</summary>
		private readonly List<ActiveEntry> activeViews = new List<ActiveEntry>();

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public ViewController(IViewFactoryCatalog viewFactoryCatalog, IPhoenixRegionManager regionManager, IEventAggregator eventAggregator,
			[Instance(IsOptional = true)] IRegionResolver regionResolver = null, [Instance(IsOptional = true)] ILogging<ViewController> logging = null,
			[Instance(IsOptional = true)] Lazy<IConfirmationController> confirmationController = null)
		{
			this.viewFactoryCatalog = viewFactoryCatalog;
			this.regionManager = regionManager;
			this.eventAggregator = eventAggregator;
			this.confirmationController = confirmationController;
			RegionResolver = regionResolver;
			Logging = logging;
		}

		public IRegionResolver RegionResolver { get; set; }

		public IView ActiveView
		{
			get
			{
				lock (sync)
				{
					return activeViews.LastOrDefault()?.View;
				}
			}
		}

		public void ActivateView(string viewName)
		{
			ActivateView(viewName, null);
		}

		public Task ActivateViewAsync(string viewName)
		{
			ActivateView(viewName);
			return Task.CompletedTask;
		}

		public Task ActivateViewAsync(string viewName, object state)
		{
			ActivateView(viewName, null, state);
			return Task.CompletedTask;
		}

		public void ActivateView(string viewName, string[] applicationState, object state = null)
		{
			var factory = viewFactoryCatalog[viewName];
			var regionName = ResolveRegion(viewName, factory);
			var isPopup = IsPopup(factory, regionName);
			eventAggregator.Publish(new BeforeNewViewActivatedEvent(viewName, regionName, isPopup));

			// Views that close themselves when another view is opened (e.g. an enlarged graph) go first.
			foreach (var entry in ActiveEntries().Where(e => e.View.Name != viewName && e.View.ViewModel is ITransitionAware transitionAware
				&& transitionAware.ShouldICloseBeforeOpeningNewView(viewName, regionName, isPopup)))
			{
				Close(entry.View, entry.RegionName);
			}

#if WINDOWS
			if (factory.HostViewName != null)
			{
				ShowInHostWindow(viewName, factory, regionName, applicationState, state);
				return;
			}
#endif
			var region = GetOrAddRegion(regionName);
			var view = region.GetView(viewName) as IView;
			// The region shows one view: the one active there makes room.
			foreach (var entry in ActiveEntries().Where(e => e.RegionName == regionName && !ReferenceEquals(e.View, view)))
			{
				Deactivate(entry.View, region);
			}

			if (view == null)
			{
				var locale = CultureInfo.CurrentUICulture.Name;
				view = factory.Constructor(viewName, state, locale);
				view.Name ??= viewName;
				view.ViewModel?.Initialize(state, locale);
				if (view.ViewModel != null)
				{
					view.ViewModel.Closed += OnViewModelClosed;
				}

				region.Add(view, viewName);
			}

			region.Activate(view);
			lock (sync)
			{
				activeViews.RemoveAll(e => ReferenceEquals(e.View, view));
				activeViews.Add(new ActiveEntry(view, regionName, isPopup));
			}

			SetActive(view, true);
			this.Log().Debug($"View {viewName} activated in {regionName}");
			eventAggregator.Publish(new AfterNewViewActivated { ViewName = viewName, ApplicationState = applicationState, View = view });
		}

		public void CloseView(string viewName)
		{
			// A confirmation of that name (shown in a window of its own by the confirmation controller) closes as well.
			(confirmationController?.Value as ConfirmationController)?.CloseConfirmation(viewName);
#if WINDOWS
			CloseHostWindows(viewName);
#endif
			foreach (var entry in ActiveEntries().Where(e => e.View.Name == viewName))
			{
				Close(entry.View, entry.RegionName);
			}

			// A view the region keeps while another is shown is closed as well.
			foreach (var region in regionManager.UnderlyingManager.Regions)
			{
				if (region.GetView(viewName) is IView view)
				{
					Close(view, region.Name);
				}
			}
		}

		public void CloseViewInRegion(string regionName)
		{
			foreach (var entry in ActiveEntries().Where(e => e.RegionName == regionName))
			{
				Close(entry.View, entry.RegionName);
			}
		}

		public string GetViewInRegion(string regionName)
		{
			return GetActiveViewByRegion(regionName)?.Name;
		}

		public bool CanDeactivateActiveView(string[] statesToEnter)
		{
			var activeView = ActiveView;
			var canDeactivate = activeView?.ViewModel == null || activeView.ViewModel.CanClose(statesToEnter);
			eventAggregator.Publish(new CanDeactivateActiveViewResultEvent { CanDeactivateView = canDeactivate, ActiveViewName = activeView?.Name, StatesToEnter = statesToEnter });
			return canDeactivate;
		}

		public bool IsActiveViewBusy()
		{
			var viewModel = ActiveView?.ViewModel;
			return viewModel != null && viewModel.IsBusy();
		}

		public bool IsInActiveViews(string viewName)
		{
			return ActiveEntries().Any(e => e.View.Name == viewName) || IsInActiveNewUIThreadViewModels(viewName);
		}

		/// <summary>
		/// Whether the view is shown in a window of its own. Views are created and shown on the thread that activates them
		/// (the plain build shows none in a window of its own).
		/// </summary>
		public bool IsInActiveNewUIThreadViewModels(string viewName)
		{
#if WINDOWS
			return IsInHostWindow(viewName);
#else
			return false;
#endif
		}

		public bool IsAnyPopupActive()
		{
			return ActiveEntries().Any(e => e.IsPopup);
		}

		public void BlockView(string viewName, string[] statesToEnter)
		{
			SetInteractive(viewName, false);
		}

		public void UnblockView(string viewName, string[] statesToEnter)
		{
			SetInteractive(viewName, true);
		}

		/// <summary>
		/// Tells the application it is shutting down, then closes every view, the last activated first.
		/// </summary>
		public void Shutdown()
		{
			eventAggregator.Publish(new ApplicationShutdownEvent());
#if WINDOWS
			CloseHostWindows(null);
#endif
			foreach (var entry in ActiveEntries().Reverse())
			{
				Close(entry.View, entry.RegionName);
			}

			foreach (var region in regionManager.UnderlyingManager.Regions)
			{
				foreach (var view in region.Views.OfType<IView>().ToList())
				{
					Close(view, region.Name);
				}
			}
		}

		/// <summary>
		/// No view runs on a UI thread of its own (a host window runs on the thread that activated its view): there is no
		/// such dispatcher to shut down.
		/// </summary>
		public void ShutdownDispatchers()
		{
		}

		public IView GetActiveViewByRegion(string regionName)
		{
			return ActiveEntries().LastOrDefault(e => e.RegionName == regionName)?.View;
		}

		public IView GetActiveViewByRegions(IEnumerable<string> regionNames)
		{
			var names = new HashSet<string>(regionNames);
			return ActiveEntries().LastOrDefault(e => names.Contains(e.RegionName))?.View;
		}

		public IView[] GetActiveViewsByRegion(string regionName)
		{
			return ActiveEntries().Where(e => e.RegionName == regionName).Select(e => e.View).ToArray();
		}

		/// <summary>
		/// The active views, the last activated (topmost) first.
		/// </summary>
		public IView[] GetActiveViewStack()
		{
			return ActiveEntries().Reverse().Select(e => e.View).ToArray();
		}

		private ActiveEntry[] ActiveEntries()
		{
			lock (sync)
			{
				return activeViews.ToArray();
			}
		}

		private string ResolveRegion(string viewName, IViewFactory factory)
		{
			return RegionResolver?.ResolveRegion(viewName, factory.RegionId) ?? factory.RegionId ?? RegionResolver?.DefaultRegion ?? RegionNames.MainRegion;
		}

		/// <summary>
		/// A view shown in a window of its own (its factory names the hosting window) or in the modal dialog region.
		/// </summary>
		private static bool IsPopup(IViewFactory factory, string regionName)
		{
			return factory.HostViewName != null || regionName == RegionNames.ModalDialogRegion;
		}

		private IRegion GetOrAddRegion(string regionName)
		{
			var regions = regionManager.UnderlyingManager.Regions;
			lock (sync)
			{
				if (!regions.ContainsRegionWithName(regionName))
				{
					regions.Add(new Prism.Regions.Region { Name = regionName });
				}

				return regions[regionName];
			}
		}

		/// <summary>
		/// The view leaves the active views; the region keeps it unless it (or its view model) says it is not kept alive.
		/// </summary>
		private void Deactivate(IView view, IRegion region)
		{
			lock (sync)
			{
				activeViews.RemoveAll(e => ReferenceEquals(e.View, view));
			}

			region.Deactivate(view);
			SetActive(view, false);
			eventAggregator.Publish(new ViewDeactivatedEvent(view.Name, region.Name));
			if ((view as IRegionMemberLifetime ?? view.ViewModel as IRegionMemberLifetime)?.KeepAlive == false)
			{
				Remove(view, region);
			}
		}

		private void Close(IView view, string regionName)
		{
			var region = regionManager.ContainsRegionWithName(regionName) ? regionManager[regionName] : null;
			bool wasActive;
			lock (sync)
			{
				wasActive = activeViews.RemoveAll(e => ReferenceEquals(e.View, view)) > 0;
			}

			if (wasActive)
			{
				region?.Deactivate(view);
				SetActive(view, false);
				eventAggregator.Publish(new ViewDeactivatedEvent(view.Name, regionName));
			}

			if (region != null && region.Views.Contains(view))
			{
				Remove(view, region);
			}
		}

		private void Remove(IView view, IRegion region)
		{
			region.Remove(view);
			if (view.ViewModel != null)
			{
				view.ViewModel.Closed -= OnViewModelClosed;
				view.ViewModel.CleanupAfterClosing();
			}

			this.Log().Debug($"View {view.Name} closed in {region.Name}");
		}

		/// <summary>
		/// A view model that closed itself: its view leaves the region.
		/// </summary>
		private void OnViewModelClosed(object sender, EventArgs e)
		{
			foreach (var region in regionManager.UnderlyingManager.Regions)
			{
				foreach (var view in region.Views.OfType<IView>().Where(v => ReferenceEquals(v.ViewModel, sender)).ToList())
				{
					Close(view, region.Name);
				}
			}
		}

		private static void SetActive(IView view, bool isActive)
		{
			if (view is IActiveAware activeView)
			{
				activeView.IsActive = isActive;
			}

			if (view.ViewModel is IActiveAware activeViewModel)
			{
				activeViewModel.IsActive = isActive;
			}
		}

		private void SetInteractive(string viewName, bool isInteractive)
		{
			var views = regionManager.UnderlyingManager.Regions.Select(r => r.GetView(viewName)).OfType<IView>().ToList();
			foreach (var view in views)
			{
				if (view.ViewModel is ICanBlockUserInteraction blockable)
				{
					blockable.IsInteractive = isInteractive;
				}
			}

			if (views.Count > 0)
			{
				eventAggregator.Publish(new ViewInteractivityChangedEvent(viewName, isInteractive));
			}
		}

		private sealed class ActiveEntry
		{
			public ActiveEntry(IView view, string regionName, bool isPopup)
			{
				View = view;
				RegionName = regionName;
				IsPopup = isPopup;
			}

			public IView View { get; }

			public string RegionName { get; }

			public bool IsPopup { get; }
		}
	}
}
