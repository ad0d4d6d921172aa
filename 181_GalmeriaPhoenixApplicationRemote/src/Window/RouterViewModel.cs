/*
 * Drives the remote assistance window by turning each remote assistance state change into the
 * content view to show in the remote assistance region, and by handing the new state to that
 * view's model. A request counts as pending until an AfterNewViewActivated event names the
 * requested view. State changes that arrive while a request is pending are queued, and only the
 * newest of them is replayed once the view arrives. Views whose models ask to be kept alive are
 * remembered by name and are shut down together when the window is cleaned up. The close button
 * runs the shared remote assistance toggle command, and the toggle lock event decides whether the
 * communicator may be closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock;
using Galmeria.Phoenix.Application.RemoteAssistance.Views;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.AudioVideoSelection;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.ConnectionIssue;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.LogToCloud;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.TinnitusAcknowledgement;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.VisitRoom;
using Galmeria.Phoenix.Application.RemoteAssistance.Views.WaitingRoom;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Window;

[Export(typeof(RouterViewModel), IsSingleton = false)]
public class RouterViewModel : NewUiThreadViewModelBase
{
    /// <summary>
    /// Holds the views whose models report KeepAlive, keyed by view name. The first activated
    /// instance of a name is stored, and later activations of that name only refresh its model.
    /// </summary>
    private readonly Dictionary<string, IView> keepAliveViewsList = new();
    /// <summary>
    /// Holds the state changes that arrived while waitingForView was set. Only the last entry is
    /// acted on, and the list is then emptied.
    /// </summary>
    private readonly List<(string view, StateController.RemoteAssistanceStateBase state)> requestedViews = new();
    private readonly Lazy<IViewController> viewController;
    private readonly Lazy<IActiveViewProvider> activeViewProvider;
    private readonly Lazy<IPhoenixRegionManager> regionManager;
    private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly IViewModelSupport viewModelSupport;
    /// <summary>
    /// Holds the state passed to Initialize by whoever opened the window. It picks the first
    /// content view once the router view itself has been activated.
    /// </summary>
    private StateController.RemoteAssistanceStateBase initialState;
    /// <summary>
    /// Set by TryClose so that the close command stops forwarding to the toggle command while the
    /// window is already closing.
    /// </summary>
    private bool isClosing = false;
    /// <summary>
    /// Holds the name of the most recent view passed to ActivateView. Cleanup closes this view on
    /// its own, after the keep-alive loop.
    /// </summary>
    private string lastActivatedView;
    /// <summary>
    /// Non-null while a requested view has not yet reported activation. It decides whether a new
    /// state change is requested at once or queued.
    /// </summary>
    private string waitingForView;

    [ImportingConstructor]
    public RouterViewModel(Lazy<IViewController> viewController,
                           Lazy<IActiveViewProvider> activeViewProvider,
                           Lazy<IPhoenixRegionManager> regionManager,
                           Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
                           Lazy<IFittingSupport> fittingSupport,
                           IViewModelSupport viewModelSupport)
        : base(viewModelSupport)
    {
        this.viewController = viewController;
        this.activeViewProvider = activeViewProvider;
        this.regionManager = regionManager;
        this.remoteAssistanceManager = remoteAssistanceManager;
        this.fittingSupport = fittingSupport;
        this.viewModelSupport = viewModelSupport;
    }

    public override void Initialize(object state)
    {
        base.Initialize();
        // The parameter must be a RemoteAssistanceStateBase, because any other type makes this
        // cast throw InvalidCastException.
        initialState = (StateController.RemoteAssistanceStateBase)state;
        SynchronizeHeightWithMainWindow = false;

        // The window is not closed directly. The close button runs the same command that toggles
        // remote assistance mode, and the button's enabled state follows that command's
        // CanExecute.
        var toggleCommand = viewModelSupport.CommandCatalog.Value.GetCommand("RemoteAssistanceMode.ExecuteToggle");
        CloseCommand = new UICommand(() =>
        {
            if (!isClosing)
            {
                toggleCommand.Execute(null);
            }
        },
            () =>
            {
                return toggleCommand.CanExecute(null);
            });

        // Evaluated only once, from IsVisitState at this moment. Later state changes update
        // IsVisitState but leave this property as it is.
        ShowMaximizeButton = !IsVisitState;
    }

    public bool ShowMaximizeButton
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public override bool TryClose()
    {
        // Setting this flag before reporting success stops a close command triggered during
        // shutdown from running the toggle again.
        isClosing = true;
        DialogResult = true;

        return true;
    }

    public IUICommand CloseCommand
    {
        get => GetBackingValue<IUICommand>();
        set => SetBackingValue(value);
    }

    public bool CanCloseCommunicator
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public bool SynchronizeHeightWithMainWindow
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public bool IsVisitState
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    public bool IsWindowBarExtended
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }

    /// <summary>
    /// Every activation made by this class goes through here, so lastActivatedView always names the
    /// latest request for cleanup.
    /// </summary>
    private void ActivateView(string viewName, object viewModelParameters)
    {
        viewController.Value.ActivateView(viewName, null, viewModelParameters);
        lastActivatedView = viewName;
    }

    public override void CleanupAfterClosing()
    {
        base.CleanupAfterClosing();

        // Each remembered view is told it is no longer alive and is closed. The last activated
        // view is skipped here because it is closed once below, so no view is closed twice.
        foreach (var rememberedView in keepAliveViewsList.Values)
        {
            ((IRemoteAssistanceRegionMemberLifetime)rememberedView.ViewModel).SetAlive(false);

            if (lastActivatedView != rememberedView.Name)
            {
                viewController.Value.CloseView(rememberedView.Name);
            }
        }

        viewController.Value.CloseView(lastActivatedView);
        // The region is removed only after all of its views have been closed.
        regionManager.Value.Remove(Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // With PublisherThread, each handler runs on the thread that publishes the event.
        SubscribeToEvent<RemoteAssistanceToggleLockStateChangedEvent>(OnRemoteAssistanceToggleLockStateChanged, EventThread.PublisherThread);
        SubscribeToEvent<StateController.RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.PublisherThread);
        SubscribeToEvent<AfterNewViewActivated>(OnAfterNewViewActivated, EventThread.PublisherThread);
    }

    private void OnRemoteAssistanceToggleLockStateChanged(RemoteAssistanceToggleLockStateChangedEvent e)
    {
        // The communicator may be closed only while the toggle lock is off.
        CanCloseCommunicator = !e.IsLocked;
    }

    private void OnRemoteAssistanceStateChanged(StateController.RemoteAssistanceStateChangedEvent obj)
    {
        // Updated before the mapping check, so this flag changes even for states that map to no
        // view.
        IsVisitState = obj.NewState is VisitState;

        var viewName = MapStateToView(obj.NewState);

        // Cleanup, off and error states map to null and leave the current view in place.
        if (string.IsNullOrEmpty(viewName))
        {
            return;
        }

        // Only one activation is pending at a time. Later requests wait in requestedViews until
        // OnAfterNewViewActivated sees the awaited view.
        if (waitingForView == null)
        {
            RequestView(viewName, obj.NewState);
        }
        else
        {
            requestedViews.Add((viewName, obj.NewState));
        }
    }

    private void RequestView(string viewName, StateController.RemoteAssistanceStateBase state)
    {
        var activeView = activeViewProvider.Value.GetActiveViewByRegion(Galmeria.Phoenix.Application.RemoteAssistance.Constants.RemoteAssistanceRegion);
        // If the target view is already showing, its model receives the new state directly, no
        // activation happens and waitingForView stays null. For example, BeforeConnectedState
        // followed by ConnectingState both map to LogToCloudView, so the second state only calls
        // SetState.
        if (activeView?.Name == viewName)
        {
            ((IRemoteAssistanceStateBasedViewModel)activeView.ViewModel).SetState(state);
        }
        else
        {
            // Set before activating, so a state change raised during the activation is queued and
            // does not start a second activation.
            waitingForView = viewName;
            ActivateView(viewName, state);
        }
    }

    private string MapStateToView(StateController.RemoteAssistanceStateBase state)
    {
        // Type patterns are tested from top to bottom and the first matching case wins. Several
        // states share one view, such as the four connection-issue states that all map to
        // ConnectionIssueView.
        switch (state)
        {
            case BeforeConnectedState:
                return nameof(LogToCloudView);
            case ConnectingState:
                return nameof(LogToCloudView);
            case CheckEndUserRegionState:
                return nameof(LogToCloudView);
            case NotMatchingEndUserRegionState:
                return nameof(WaitingRoomView);
            case AudioVideoSelectionState:
                return nameof(AudioVideoSelectionView);
            case BeforeVisitDisconnectingState:
                return nameof(WaitingRoomView);
            case BeforeVisitState:
                return nameof(WaitingRoomView);
            case BeforeTinnitusAcknowledgementState:
                return nameof(TinnitusAcknowledgementView);
            case VisitState:
                return nameof(VisitRoomView);
            case HcpConnectionLostState:
                return nameof(ConnectionIssueView);
            case HcpManualReconnectingState:
                return nameof(ConnectionIssueView);
            case HcpAutoReconnectState:
                return nameof(ConnectionIssueView);
            case PatientConnectionIssueDuringVisitState:
                return nameof(ConnectionIssueView);
            case CleanupState:
                return null;
            case OffState:
                return null;
            case VersionNegotiationErrorState:
                return null;
            case ErrorState:
                return null;
            case HcpMissingRegionState:
                return null;
            default:
                // Any state type not listed above reaches this throw, and so does a null state,
                // because type patterns never match null.
                throw new ArgumentOutOfRangeException(nameof(state));
        }
    }

    private void OnAfterNewViewActivated(AfterNewViewActivated e)
    {
        // Only models that implement IRemoteAssistanceRegionMemberLifetime with KeepAlive set to
        // true are tracked. The first activation of a name is stored, and a repeat activation
        // calls UpdateAfterReturn instead.
        if (e.View?.ViewModel is IRemoteAssistanceRegionMemberLifetime view and { KeepAlive: true })
        {
            if (!keepAliveViewsList.ContainsKey(e.View.Name))
            {
                keepAliveViewsList.Add(e.View.Name, e.View);
            }
            else
            {
                view.UpdateAfterReturn();
            }
        }

        // This activation does not set waitingForView, so state changes that arrive in the
        // meantime go straight to RequestView.
        if (e.ViewName == nameof(RouterView))
        {
            // There is no previous view, therefore we have to activate the correct 
            // view after activating the window.
            ActivateView(MapStateToView(initialState), initialState);
        }

        // For example, while waiting for WaitingRoomView, changes that map to
        // AudioVideoSelectionView and then to VisitRoomView are queued. When WaitingRoomView
        // arrives, only VisitRoomView is requested.
        if (e.ViewName == waitingForView)
        {
            waitingForView = null;

            if (requestedViews.Any())
            {
                // Only use the last requested view, all other requests were obsolete.
                var lastRequest = requestedViews.Last();
                requestedViews.Clear();
                RequestView(lastRequest.view, lastRequest.state);
            }

            // The window bar is collapsed only when the awaited view is VisitRoomView. Views
            // activated without being awaited leave this value unchanged.
            IsWindowBarExtended = nameof(VisitRoomView) != e.ViewName;
        }
    }

    protected override void UnsubscribeFromEvents()
    {
        // Removes the same three handlers that SubscribeToEvents added, one for one.
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<RemoteAssistanceToggleLockStateChangedEvent>(OnRemoteAssistanceToggleLockStateChanged);
        UnsubscribeFromEvent<StateController.RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
        UnsubscribeFromEvent<AfterNewViewActivated>(OnAfterNewViewActivated);
    }
}
