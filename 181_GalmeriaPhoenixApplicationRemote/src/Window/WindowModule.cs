/*
 * Registers the remote assistance window and its content views with the view controller, and lets
 * callers open the window, close it and ask whether it is open. Opening activates the router view
 * with the given state as its view model parameter, and RouterViewModel takes that parameter as
 * its initial state. Activation and deactivation of the router view, observed on the main thread,
 * are republished as window opened and closed events.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Window;

[Export(typeof(IRemoteAssistanceWindowController), typeof(IPhoenixModule), IsSingleton = true)]
public class WindowModule : Module, IRemoteAssistanceWindowController
{
    private readonly Lazy<IViewController> viewController;

    /// <summary>
    /// Every call here addresses the window by the router view's name, and RouterViewModel checks
    /// the same name to detect that the window has been activated.
    /// </summary>
    private const string CommunicatorWindowViewName = nameof(RouterView);

    [ImportingConstructor]
    public WindowModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
        this.viewController = viewController;
    }

    public override void Initialize()
    {
        // Both handlers run on the main thread and react only to the router view's name.
        this.SubscribeToEvent<AfterNewViewActivated>(OnAfterNewViewActivated, EventThread.MainThread);
        this.SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivated, EventThread.MainThread);

        // The router view is the window itself and is registered in its own popup region. The six
        // content views below all go into the remote assistance region, under the same names that
        // RouterViewModel's MapStateToView returns.
        this.RegisterViewFactory<RouterView, RouterViewModel>(CommunicatorWindowViewName, "NewUIThreadPopupRegion", null, "RemoteAssistanceWindow");

        this.RegisterViewFactory<Views.ConnectionIssue.ConnectionIssueView, Views.ConnectionIssue.ConnectionIssueViewModel>(nameof(Views.ConnectionIssue.ConnectionIssueView), Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
        this.RegisterViewFactory<Views.LogToCloud.LogToCloudView, Views.LogToCloud.LogToCloudViewModel>(nameof(Views.LogToCloud.LogToCloudView), Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
        this.RegisterViewFactory<Views.WaitingRoom.WaitingRoomView, Views.WaitingRoom.WaitingRoomViewModel>(nameof(Views.WaitingRoom.WaitingRoomView), Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
        this.RegisterViewFactory<Views.TinnitusAcknowledgement.TinnitusAcknowledgementView, Views.TinnitusAcknowledgement.TinnitusAcknowledgementViewModel>(
            nameof(Views.TinnitusAcknowledgement.TinnitusAcknowledgementView), Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
        this.RegisterViewFactory<Views.VisitRoom.VisitRoomView, Views.VisitRoom.VisitRoomViewModel>(nameof(Views.VisitRoom.VisitRoomView), Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
        this.RegisterViewFactory<Views.AudioVideoSelection.AudioVideoSelectionView, Views.AudioVideoSelection.AudioVideoSelectionViewModel>(nameof(Views.AudioVideoSelection.AudioVideoSelectionView), Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
    }

    public void Open(RemoteAssistanceStateBase remoteAssistanceStateBase)
    {
        // The state must be a RemoteAssistanceStateBase, because RouterViewModel.Initialize casts
        // its parameter to that type.
        viewController.Value.ActivateView(CommunicatorWindowViewName, null, remoteAssistanceStateBase);
    }

    public void Close()
    {
        viewController.Value.CloseView(CommunicatorWindowViewName);
    }

    /// <summary>
    /// Asks the view controller each time whether the router view is among its active new-UI-thread
    /// view models.
    /// </summary>
    public bool IsOpened => viewController.Value.IsInActiveNewUIThreadViewModels(CommunicatorWindowViewName);

    private void OnAfterNewViewActivated(AfterNewViewActivated e)
    {
        if (e.ViewName == CommunicatorWindowViewName)
        {
            // Raised on every activation of the router view, so reopening the window publishes
            // this event again.
            PublishEvent(new RemoteAssistanceWindowOpenedEvent());
        }
    }

    private void OnViewDeactivated(ViewDeactivatedEvent e)
    {
        if (e.ViewName == CommunicatorWindowViewName)
        {
            // Raised whenever the router view is deactivated.
            PublishEvent(new RemoteAssistanceWindowClosedEvent());
        }
    }
}

/// <summary>
/// Carries no data; subscribers learn only that the router view was activated.
/// </summary>
public class RemoteAssistanceWindowOpenedEvent : PhoenixEvent<RemoteAssistanceWindowOpenedEvent>
{
}
