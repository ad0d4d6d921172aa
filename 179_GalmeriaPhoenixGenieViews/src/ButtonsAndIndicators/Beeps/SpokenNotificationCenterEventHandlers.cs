/*
 * Handles spoken-notification events. Before base initialization, it sets where a notification's
 * navigation leads, and it shows messages through the notification center. With the new-layout
 * toggle on, navigation goes to the "AudibleIndicators" tool and the tab flag is off. With it off,
 * navigation goes to the "ButtonsAndIndicators" tool and the "OldAudibleIndicatorsView" tab.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support.Indicators;
using Galmeria.Phoenix.CommonUI.Support.Notification;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class SpokenNotificationCenterEventHandlers : SpokenNotificationCenterEventHandlersBase
{
    private readonly Lazy<INotificationCenter> notificationCenter;

    protected sealed override string NavigateToTabName { get; set; }
    
    protected sealed override string NavigateToToolName { get; set; }
    
    protected sealed override bool NavigateToTab { get; set; }

    [ImportingConstructor]
    public SpokenNotificationCenterEventHandlers(
        Lazy<IViewController> viewController,
        IModuleSupport moduleSupport,
        NavigateToStateCommandWrapper.Factory navigateToStateCommandWrapperFactory,
        Lazy<INotificationCenter> notificationCenter)
        : base(viewController, moduleSupport, navigateToStateCommandWrapperFactory)
    {
        this.notificationCenter = notificationCenter;
    }

    public override void Initialize()
    {
        // The tab flag is the inverse of the toggle, matching the empty tab name used under the
        // new layout.
        NavigateToTab = !IsFeatureEnabled(FeatureName.NewApplicationLayout);
        NavigateToToolName = IsFeatureEnabled(FeatureName.NewApplicationLayout)
            ? "AudibleIndicators"
            : "ButtonsAndIndicators";
        NavigateToTabName = IsFeatureEnabled(FeatureName.NewApplicationLayout)
            ? string.Empty
            : "OldAudibleIndicatorsView";
        
        // Called last, so the navigation targets are already set while the base initializes.
        base.Initialize();
    }

    protected override void DisplayMessage(string messageId, string titleKey, string messageKey,
        UICommand messageCommand)
    {
        // Each message becomes a pushed notification carrying its id, title key, message key and
        // command.
        notificationCenter.Value.PushNotification(new NotificationRequest(messageId, titleKey, messageKey,
            null, messageCommand));
    }
}
