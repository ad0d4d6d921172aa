using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Shows the application's notification banners: a request creates the notification view registered under its name
	/// (by default "NotificationView"), hands it the commands, content and severity, names it by the request's token (else
	/// by a new one) and shows it in the region its view factory names (the notification bar) beside the notifications shown
	/// there, in the order the sort comparison gives. A notification is open until it is closed by its name or token.
	/// </summary>
	[Export(typeof(INotificationService), IsSingleton = true)]
	public sealed class NotificationService : INotificationService, ILoggable
	{
		private const string DefaultNotificationView = "NotificationView";
		private const string NotificationBarRegion = "NotificationBarRegion";

		private readonly object sync = new object();
		private readonly IViewFactoryCatalog viewFactoryCatalog;
		private readonly IPhoenixRegionManager regionManager;
		private readonly IEventAggregator eventAggregator;
		private readonly IDispatcher dispatcher;

		/// <summary>The notifications shown and not closed yet: the view, its name in the region (its token) and the region.</summary>
		private readonly List<(IView View, string DesiredName, string RegionName)> openNotifications = new List<(IView, string, string)>();

		private Comparison<object> sortComparison;

		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public NotificationService(IViewFactoryCatalog viewFactoryCatalog, IPhoenixRegionManager regionManager, IEventAggregator eventAggregator,
			IDispatcher dispatcher, [Instance(IsOptional = true)] ILogging<NotificationService> logging = null)
		{
			this.viewFactoryCatalog = viewFactoryCatalog;
			this.regionManager = regionManager;
			this.eventAggregator = eventAggregator;
			this.dispatcher = dispatcher;
			Logging = logging;
		}

		public void RequestNotification(IDictionary<string, Action> commands, string contentKey, Severity severity, Guid? notificationToken = default)
		{
			ShowNotification(DefaultNotificationView, commands, contentKey, null, severity, notificationToken);
		}

		public void RequestNotification(IDictionary<string, Action> commands, Func<string> contentResolver, Severity severity, Guid? notificationToken = default)
		{
			ShowNotification(DefaultNotificationView, commands, null, contentResolver, severity, notificationToken);
		}

		public void RequestNotification(string notificationName, IDictionary<string, Action> commands, string contentKey, Severity severity)
		{
			ShowNotification(notificationName, commands, contentKey, null, severity, null);
		}

		public void RequestNotification(string notificationName, IDictionary<string, Action> commands, string contentKey, Severity severity, Guid? notificationToken = default)
		{
			ShowNotification(notificationName, commands, contentKey, null, severity, notificationToken);
		}

		public void RequestNotification(string notificationName, IDictionary<string, Action> commands, Func<string> contentResolver, Severity severity)
		{
			ShowNotification(notificationName, commands, null, contentResolver, severity, null);
		}

		/// <summary>
		/// Closes the notifications shown under this view name (the name they were requested by) or named so (their token).
		/// </summary>
		public void CloseNotification(string viewName)
		{
			Close(entry => entry.View.Name == viewName || entry.DesiredName == viewName);
		}

		public void CloseNotifications(params Guid[] notificationTokens)
		{
			if (notificationTokens == null)
			{
				return;
			}

			var names = notificationTokens.Select(token => token.ToString()).ToList();
			Close(entry => names.Contains(entry.DesiredName));
		}

		public bool IsNotificationOpened(Guid notificationToken)
		{
			var name = notificationToken.ToString();
			lock (sync)
			{
				return openNotifications.Any(entry => entry.DesiredName == name);
			}
		}

		/// <summary>
		/// The order of the notification views in their region (the notification bar), for the ones shown and those to come.
		/// </summary>
		public void SetNotificationSortComparison(Comparison<object> sortComparison)
		{
			this.sortComparison = sortComparison;
			InvokeOnUi(() =>
			{
				if (regionManager.ContainsRegionWithName(NotificationBarRegion))
				{
					regionManager[NotificationBarRegion].SortComparison = sortComparison;
				}
			});
		}

		private void ShowNotification(string notificationName, IDictionary<string, Action> commands, string contentKey, Func<string> contentResolver,
			Severity severity, Guid? notificationToken)
		{
			// Views are user-interface objects: created and shown on the dispatcher's thread.
			InvokeOnUi(() =>
			{
				var factory = viewFactoryCatalog[notificationName];
				var regionName = factory.RegionId ?? NotificationBarRegion;
				var locale = CultureInfo.CurrentUICulture.Name;
				var view = factory.Constructor(notificationName, null, locale);
				view.Name ??= notificationName;
				var desiredName = (notificationToken ?? Guid.NewGuid()).ToString();
				view.ViewModel?.Initialize(null, locale);
				if (view.ViewModel is IDesiredViewName desiredViewName)
				{
					desiredViewName.DesiredViewName = desiredName;
				}

				var data = new ConfirmationData { Commands = commands, ContentKey = contentKey, ContentResolver = contentResolver, Severity = severity };
				if (view.ViewModel is ExtendedConfirmationViewModel extendedViewModel)
				{
					extendedViewModel.InitializeConfirmation(data);
				}
				else if (view.ViewModel is ConfirmationDialogViewModelBase viewModel)
				{
					viewModel.InitializeConfirmation(data);
				}
				else if (view.ViewModel is ICommandsMapper mapper)
				{
					mapper.MapCommandsWithUserDefinedActions(commands, null, null);
				}

				eventAggregator.Publish(new BeforeNewViewActivatedEvent(view.Name, regionName, false));
				var region = GetOrAddRegion(regionName);
				// Another notification of the same token is shown beside it: only its name in the region differs.
				region.Add(view, region.GetView(desiredName) == null ? desiredName : null);
				region.Activate(view);
				lock (sync)
				{
					openNotifications.Add((view, desiredName, regionName));
				}

				this.Log().Debug($"Notification {view.Name} ({desiredName}) shown in {regionName}");
			});
		}

		private void Close(Func<(IView View, string DesiredName, string RegionName), bool> match)
		{
			InvokeOnUi(() =>
			{
				List<(IView View, string DesiredName, string RegionName)> toClose;
				lock (sync)
				{
					toClose = openNotifications.Where(match).ToList();
					openNotifications.RemoveAll(entry => toClose.Contains(entry));
				}

				foreach (var entry in toClose)
				{
					if (regionManager.ContainsRegionWithName(entry.RegionName))
					{
						var region = regionManager[entry.RegionName];
						region.Deactivate(entry.View);
						if (region.Views.Contains(entry.View))
						{
							region.Remove(entry.View);
						}
					}

					eventAggregator.Publish(new ViewDeactivatedEvent(entry.View.Name, entry.RegionName));
					entry.View.ViewModel?.CleanupAfterClosing();
					this.Log().Debug($"Notification {entry.View.Name} ({entry.DesiredName}) closed");
				}
			});
		}

		private Prism.Regions.IRegion GetOrAddRegion(string regionName)
		{
			var regions = regionManager.UnderlyingManager.Regions;
			lock (sync)
			{
				if (!regions.ContainsRegionWithName(regionName))
				{
					regions.Add(new Prism.Regions.Region { Name = regionName });
				}

				var region = regions[regionName];
				if (sortComparison != null && regionName == NotificationBarRegion)
				{
					region.SortComparison = sortComparison;
				}

				return region;
			}
		}

		/// <summary>
		/// Runs at once on the dispatcher's thread, else waits for the dispatcher to run it.
		/// </summary>
		private void InvokeOnUi(Action action)
		{
			if (dispatcher.CheckAccess())
			{
				action();
			}
			else
			{
				dispatcher.Invoke(action);
			}
		}
	}
}
