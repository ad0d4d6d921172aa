/*
 * Drives the home screen's three tabs: it shows badge counts per tab, reports tab switches and
 * handles the back button. The integer SelectedTab is translated through TabMapping into a
 * TabModule. Each change first notifies the module-identify notifier and then tells the badge
 * tracker to dismiss notifications for the old and new tabs. Badge updates from the tracker are
 * written into one text property per tab.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.LogPoints.Contracts;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;
using Syrora.OneApp.Module.Startup.Core.AppMinimization;
using Syrora.OneApp.Module.Startup.Core.Notifications;
using Syrora.OneApp.Module.Startup.Core.Performance;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.Startup.Core.ViewModels;

public sealed class HomeViewModel : OneAppViewModel, IContainBackButton
{
    private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;
    private readonly IAppMinimizer _appMinimizer;

    [Reactive] public int SelectedTab { get; set; }
    [Reactive] public string SoundBadgeText { get; private set; } = string.Empty;
    [Reactive] public string HearingAidsBadgeText { get; private set; } = string.Empty;
    [Reactive] public string MenuMoreBadgeText { get; private set; } = string.Empty;

    public ICommand GoBackCommand { get; }
    /// <summary>
    /// SelectedTab must be one of these keys; any other value makes the lookups in the selection
    /// pipeline and in ExecuteGoBackCommand throw KeyNotFoundException.
    /// </summary>
    public IReadOnlyDictionary<int, TabModule> TabMapping { get; } = new Dictionary<int, TabModule>
    {
        { 0, TabModule.SoundControl },
        { 1, TabModule.HearingAids },
        { 2, TabModule.MenuMore }
    };

    public HomeViewModel(
        IBadgeNotificationTracker badgeNotificationTracker,
        IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier,
        IAppMinimizer appMinimizer)
    {
        _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
        _appMinimizer = appMinimizer;

        Subscriptions.Add(badgeNotificationTracker.Subscribe(UpdateNotificationText));

        // WhenPropertyChanged also emits the initial value by default, so tab 0 is reported and
        // dismissed once at construction; on every change the Do step runs before the dismissal.
        Subscriptions.Add(this
            .WhenPropertyChanged(p => p.SelectedTab)
            .Select(property => TabMapping[property.Value])
            .Do(NotifyTabModuleChanged)
            .Subscribe(badgeNotificationTracker.DismissNotifications));

        GoBackCommand = ReactiveCommand.Create(ExecuteGoBackCommand);
    }

    private void UpdateNotificationText(BadgeNotification notification)
    {
        switch (notification.Module)
        {
            case TabModule.SoundControl:
                SoundBadgeText = notification.NotificationText;
                break;
            case TabModule.HearingAids:
                HearingAidsBadgeText = notification.NotificationText;
                break;
            case TabModule.MenuMore:
                MenuMoreBadgeText = notification.NotificationText;
                break;
            // Badges for modules that have no tab property here are ignored.
            default:
                break;
        }
    }

    private void NotifyTabModuleChanged(TabModule tabModule)
    {
        var tabModuleKey = tabModule switch
        {
            TabModule.SoundControl => GodzillaModulesKey.SoundControl.ToString(),
            TabModule.HearingAids => GodzillaModulesKey.HearingAids.ToString(),
            TabModule.MenuMore => GodzillaModulesKey.MenuMore.ToString(),
            _ => string.Empty
        };

        // A new GUID is generated on every tab change, and a module with no mapping is reported
        // with an empty key.
        _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(tabModuleKey, Guid.NewGuid().ToString());
    }

    private void ExecuteGoBackCommand()
    {
        var currentTab = TabMapping[SelectedTab];
        // Back on the first tab minimizes the app; on the other two tabs it returns to tab 0,
        // which runs the selection pipeline again: for example, going back from MenuMore (2) sets
        // 0 and dismisses badges for MenuMore and SoundControl.
        if (currentTab == TabModule.SoundControl)
        {
            _appMinimizer.MinimizeApp();
        }
        else if (currentTab == TabModule.HearingAids || currentTab == TabModule.MenuMore)
        {
            SelectedTab = 0;
        }
    }
}
