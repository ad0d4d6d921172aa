/*
 * Serves the More menu by forwarding each menu entry to the Start method of a separate feature
 * facade and returning that task, so this class holds no navigation logic of its own. All
 * dependencies arrive through the constructor and are only read afterwards. The showroom entry is
 * optional: when no showroom facade is supplied, the entry is reported as disabled and navigating
 * to it completes at once. Hearing fitness availability is the feature facade's own observable,
 * passed through rather than stored.
 */
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.AboutTheApp;
using Syrora.OneApp.Module.Contracts.Authentication;
using Syrora.OneApp.Module.Contracts.HearingFitness;
using Syrora.OneApp.Module.Contracts.InAppNotifications;
using Syrora.OneApp.Module.Contracts.RemoteAssistance;
using Syrora.OneApp.Module.Contracts.Showroom;
using Syrora.OneApp.Module.Contracts.Startup.MenuMore;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.Startup.Core.MenuMore;

public sealed class MenuMoreFacade : IMenuMoreFacade, IMenuMoreFlow
{
    private readonly IHelpAndSupportFacade _helpAndSupportFacade;
    private readonly IRemoteAssistanceFacade _remoteAssistanceFacade;
    private readonly IMyProfileFacade _myProfileFacade;
    private readonly IAboutTheAppFacade _aboutTheAppFacade;
    private readonly IInAppNotificationsFacade _inAppNotificationsFacade;
    private readonly INotificationManagementFacade _notificationsManagementFacade;
    private readonly IHearingFitnessFacade _hearingFitnessFacade;
    /// <summary>
    /// Wrapped in Lazy so the showroom facade is created only on the first GoToShowroomAsync call;
    /// null means the showroom feature is absent.
    /// </summary>
    private readonly Lazy<IShowroomFacade>? _showroomFacade;

    public MenuMoreFacade(
        IHelpAndSupportFacade helpAndSupportFacade,
        IRemoteAssistanceFacade remoteAssistanceFacade,
        IMyProfileFacade myProfileFacade,
        IAboutTheAppFacade aboutTheAppFacade,
        IInAppNotificationsFacade inAppNotificationsFacade,
        IHearingFitnessFacade hearingFitnessFacade,
        INotificationManagementFacade notificationsManagementFacade,
        Lazy<IShowroomFacade>? showroomFacade = null)
    {
        _helpAndSupportFacade = helpAndSupportFacade;
        _remoteAssistanceFacade = remoteAssistanceFacade;
        _myProfileFacade = myProfileFacade;
        _aboutTheAppFacade = aboutTheAppFacade;
        _inAppNotificationsFacade = inAppNotificationsFacade;
        _hearingFitnessFacade = hearingFitnessFacade;
        _showroomFacade = showroomFacade;
        _notificationsManagementFacade = notificationsManagementFacade;

        // Fixed at construction from whether a showroom facade was passed, so it never changes for
        // the life of this instance.
        IsShowroomEnabled = showroomFacade != null;
    }

    public Task Start()
    {
        // Starting the menu itself needs no work; each entry starts its own flow on demand.
        return Task.CompletedTask;
    }

    public Task GoToRemoteAssistanceAsync()
    {
        return _remoteAssistanceFacade.Start();
    }

    public Task GoToHelpAndSupportAsync()
    {
        return _helpAndSupportFacade.Start();
    }

    public Task GoToMyProfileAsync()
    {
        return _myProfileFacade.Start();
    }

    public Task GoToAppInfoAsync()
    {
        return _aboutTheAppFacade.Start();
    }

    public Task GoToInAppNotificationsAsync()
    {
        return _inAppNotificationsFacade.Start();
    }

    public Task GoToNotificationsManagementAsync()
    {
        return _notificationsManagementFacade.Start();
    }

    public Task GoToHearingFitnessAsync()
    {
        return _hearingFitnessFacade.Start();
    }

    public Task GoToShowroomAsync()
    {
        // With no showroom facade the null-conditional yields null and the coalesce returns a
        // completed task, so callers can await the result in either case.
        return _showroomFacade?.Value.Start() ?? Task.CompletedTask;
    }

    public bool IsShowroomEnabled { get; }
    public IObservable<bool> IsHearingFitnessSupported => _hearingFitnessFacade.IsSupported;
}
