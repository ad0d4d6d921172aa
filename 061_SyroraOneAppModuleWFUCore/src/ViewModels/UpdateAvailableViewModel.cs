/*
 * Shows the release notes and target version of an available update, taken from the flow's
 * availability content at construction. It offers a command to proceed with the update and one to
 * go back. It also builds an alert bar that uses the update-specific priorities.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.Notifications;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

public sealed class UpdateAvailableViewModel : ReactiveObject, IContainBackButton, IContainAlertBar
{
    public UpdateAvailableViewModel(
        IWfuFlow wfuFlow,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        IAvailabilityLocalNotificationsTrigger localNotificationsTrigger
    )
    {
        // Opening this screen dismisses the availability notification, so it no longer shows once
        // the user is looking at the update.
        localNotificationsTrigger.DismissNotification();
        var availabilityContext = wfuFlow.Context.AvailabilityContent;
        ReleaseNotes = availabilityContext.ReleaseNotes;
        HearingAidUpdateVersion = availabilityContext.UpdatedVersion;
        ProgressCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
        // WithCustomPriorities must be called before Build, because Build produces an alert bar
        // that uses those priorities.
        AlertBarViewModel = alertBarViewModelBuilder.WithCustomPriorities(AlertPriorities.WfuPriorities).Build();
    }

    public string HearingAidUpdateVersion { get; }

    public string ReleaseNotes { get; }

    public ICommand ProgressCommand { get; }

    public ICommand GoBackCommand { get; }

    public IAlertBarViewModel AlertBarViewModel { get; }
}
