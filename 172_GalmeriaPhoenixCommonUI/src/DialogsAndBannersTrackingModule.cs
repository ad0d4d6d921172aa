/*
 * Counts open dialogs and banners by region name from view activation and deactivation events,
 * with both handlers on the main thread sharing the two counters. It publishes
 * DialogsAndBannersStateChangedEvent whenever either count moves between zero and nonzero, even
 * when the combined IsAnyOpen value is the same before and after, for example when a dialog opens
 * while a banner is already shown.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.CommonUI;

[Export(new[] { typeof(IDialogsAndBannersTracker), typeof(IPhoenixModule) }, IsSingleton = true)]
public class DialogsAndBannersTrackingModule : Module, IDialogsAndBannersTracker
{
	private int openDialogsCount;
	private int openBannersCount;
	// True while either counter is positive; a negative count reads as closed.
	public bool IsAnyOpen => openDialogsCount > 0 || openBannersCount > 0;

	[ImportingConstructor]
	public DialogsAndBannersTrackingModule(IModuleSupport moduleSupport) : base(moduleSupport)
	{
	}

	public override void Initialize()
	{
		this.SubscribeToEvent<BeforeNewViewActivatedEvent>(OnBeforeNewViewActivated, EventThread.MainThread);
		this.SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated, EventThread.MainThread);
	}

	// Activation in any of these regions counts as one more open dialog. Contains matches names
	// exactly and case-sensitively.
	private readonly string[] dialogRegionNames = { "ConfirmationDialog", "ModalDialogRegion", "OverlayModalDialogRegion", "NonModalDialogRegion", "BigModalWindowRegion", "OverlayRegion" };
	private readonly string bannerRegionName = "NotificationBarRegion";

	private void OnBeforeNewViewActivated(BeforeNewViewActivatedEvent e)
	{
		var stateChanged = false;
		if (dialogRegionNames.Contains(e.TargetRegion))
		{
			// For example, 0 becomes 1 and a change is reported, while 1 becomes 2 without one.
			var currentDialogsCount = openDialogsCount;
			openDialogsCount++;
			if (currentDialogsCount == 0 && openDialogsCount > 0)
			{
				stateChanged = true;
			}
			else if (currentDialogsCount < 0)
			{
				// Reached only when the count was already negative. The increment has still been
				// applied.
				this.Logger().Warn("Negative number of dialogs. This should not happen.");
			}
		}

		if (bannerRegionName == e.TargetRegion)
		{
			var currentBannersCount = openBannersCount;
			openBannersCount++;
			if (currentBannersCount == 0 && openBannersCount > 0)
			{
				stateChanged = true;
			}
			else if (currentBannersCount < 0)
			{
				this.Logger().Warn("Negative number of banners. This should not happen.");
			}
		}

		if (stateChanged)
		{
			this.PublishEvent(new DialogsAndBannersStateChangedEvent { IsAnyOpen = IsAnyOpen });
		}
	}

	private void OnViewDeactivated(ViewDeactivatedEvent e)
	{
		var stateChanged = false;
		if (dialogRegionNames.Contains(e.RegionName))
		{
			var currentDialogsCount = openDialogsCount;
			openDialogsCount--;
			// For example, 1 becomes 0 and a change is reported, while 0 becomes -1 and only a
			// warning is logged.
			if (currentDialogsCount > 0 && openDialogsCount == 0)
			{
				stateChanged = true;
			}
			else if (openDialogsCount < 0)
			{
				this.Logger().Warn("Negative number of open dialogs. This should not happen.");
			}
		}
		if (this.bannerRegionName == e.RegionName)
		{
			var currentBannersCount = openBannersCount;
			openBannersCount--;
			if (currentBannersCount > 0 && openBannersCount == 0)
			{
				stateChanged = true;
			}
			else if (openBannersCount < 0)
			{
				this.Logger().Warn("Negative number of open banners. This should not happen.");
			}
		}

		if (stateChanged)
		{
			this.PublishEvent(new DialogsAndBannersStateChangedEvent { IsAnyOpen = IsAnyOpen });
		}
	}
}
