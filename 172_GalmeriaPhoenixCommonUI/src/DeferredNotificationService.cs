/*
 * Holds notification requests back while any view is active in the overlay or exclusive overlay
 * region. It replays them once a view deactivates in one of those regions and both regions are
 * empty. Each request overload first tries to store its call under a view name and token; if no
 * overlay is active, or the key already exists, the call goes straight to the notification
 * service. Closing removes pending entries when there are any, and otherwise forwards the close to
 * the notification service.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI;

[Export(new []{ typeof(IDeferredNotificationService), typeof(IPhoenixModule) }, IsSingleton = true)]
public class DeferredNotificationService : Module, IDeferredNotificationService
{
	private readonly Lazy<INotificationService> notificationService;
	private readonly Lazy<IActiveViewProvider> activeViewProvider;

	private const string DefaultNotificationView = "NotificationView";

	private const string OverlayRegion = "OverlayRegion";
	private const string ExclusiveOverlayRegion = "ExclusiveOverlayRegion";

	// Key pairs a view name with a token. Where no token is given, a fresh Guid is used, so two
	// deferred requests for the same view name stay separate.
	private readonly ConcurrentDictionary<(string viewName, Guid notificationToken), Action> deferredNotifications =
		new();

	[ImportingConstructor]
	public DeferredNotificationService(IModuleSupport moduleSupport, Lazy<INotificationService> notificationService,
		Lazy<IActiveViewProvider> activeViewProvider) : base(moduleSupport)
	{
		this.notificationService = notificationService;
		this.activeViewProvider = activeViewProvider;
	}

	public override void Initialize()
	{
		this.SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated, EventThread.MainThread);
	}

	private void OnViewDeactivated(ViewDeactivatedEvent e)
	{
		ShowDeferredNotifications(e.RegionName);
	}

	public void RequestDeferredNotification(IDictionary<string, Action> commands, string contentKey, Severity severity,
		Guid? notificationToken = null)
	{
		// A null token is replaced by a new Guid only in the key. The stored call passes the
		// original, possibly null, token on.
		if (TryDeferNotification(DefaultNotificationView, notificationToken ?? Guid.NewGuid(), () => notificationService.Value.RequestNotification(commands, contentKey, severity, notificationToken)))
			return;

		// Reached when no overlay is active, or when this token is already waiting, so a repeated
		// token shows at once instead of queuing.
		notificationService.Value.RequestNotification(commands, contentKey, severity, notificationToken);
	}


	public void RequestDeferredNotification(IDictionary<string, Action> commands, Func<string> contentResolver,
		Severity severity, Guid? notificationToken = null)
	{
		if (TryDeferNotification(DefaultNotificationView, notificationToken ?? Guid.NewGuid(), () => notificationService.Value.RequestNotification(commands, contentResolver, severity, notificationToken)))
			return;

		notificationService.Value.RequestNotification(commands, contentResolver, severity, notificationToken);
	}


	// The notification name becomes the key's view name, so CloseDeferredNotification with that
	// name drops the pending request.
	public void RequestDeferredNotification(string notificationName, IDictionary<string, Action> commands,
		string contentKey, Severity severity)
	{
		if (TryDeferNotification(notificationName, Guid.NewGuid(),
				() => notificationService.Value.RequestNotification(notificationName, commands, contentKey, severity))) return;

		notificationService.Value.RequestNotification(notificationName, commands, contentKey, severity);
	}

	public void RequestDeferredNotification(string notificationName, IDictionary<string, Action> commands,
		Func<string> contentResolver, Severity severity)
	{
		if (TryDeferNotification(notificationName, Guid.NewGuid(),
				() => notificationService.Value.RequestNotification(notificationName, commands, contentResolver, severity)))
			return;

		notificationService.Value.RequestNotification(notificationName, commands, contentResolver, severity);
	}

	// Removes every pending entry for the view name. The close goes to the notification service
	// only when none was pending.
	public void CloseDeferredNotification(string viewName)
	{
		if (deferredNotifications.Keys.Any(k => k.viewName == viewName))
		{
			foreach (var key in deferredNotifications.Keys.Where(k => k.viewName == viewName))
				deferredNotifications.TryRemove(key, out _);
		}
		else
		{
			notificationService.Value.CloseNotification(viewName);
		}
	}

	// Tokens with deferred entries have them dropped unshown; the other tokens are closed as
	// shown notifications.
	public void CloseDeferredNotifications(params Guid[] notificationTokens)
	{
		// A null array returns at once; an empty one closes nothing.
		if (notificationTokens == null) return;

		var shownTokens = new List<Guid>();
		foreach (var guid in notificationTokens)
		{
			if (deferredNotifications.Keys.Any(k => k.notificationToken == guid))
			{
				foreach (var key in deferredNotifications.Keys.Where(k => k.notificationToken == guid))
					deferredNotifications.TryRemove(key, out _);
				continue;
			}
			shownTokens.Add(guid);
		}

		if (shownTokens.Count > 0)
			notificationService.Value.CloseNotifications(shownTokens.ToArray());
	}

	// True only when an overlay is open and the key was newly added. False tells the caller to
	// show the notification now.
	private bool TryDeferNotification(string notificationName, Guid notificationToken, Action notificationRequest)
	{
		return IsAnyOverlayActive() && deferredNotifications.TryAdd((notificationName, notificationToken), notificationRequest);
	}

	private void ShowDeferredNotifications(string regionName)
	{
		if (deferredNotifications.IsEmpty) return;

		// Deactivations in other regions cannot release deferred notifications.
		if (regionName != OverlayRegion && regionName != ExclusiveOverlayRegion) return;

		// With one overlay closed but another still open, the queue keeps waiting.
		if (IsAnyOverlayActive()) return;

		// Replays in the dictionary's enumeration order, which ConcurrentDictionary does not tie
		// to insertion order.
		foreach (var kvp in deferredNotifications)
		{
			kvp.Value();
		}

		deferredNotifications.Clear();
	}

	// Any active view in either overlay region counts as an active overlay.
	private bool IsAnyOverlayActive()
	{
		if (activeViewProvider.Value.GetActiveViewsByRegion(OverlayRegion).Length > 0)
			return true;

		if (activeViewProvider.Value.GetActiveViewsByRegion(ExclusiveOverlayRegion).Length > 0)
			return true;

		return false;
	}

}
