/*
 * Drives the Remote Assistance windows and popups from the state controller's state changes. The
 * prompt view's model publishes a ready-for-login event, and this module answers it by calling
 * ExecuteLogin. Each later RemoteAssistanceStateChangedEvent opens or closes the communicator,
 * reset-password and missing-region windows, the connecting popup (RemoteAssistancePromptView), or
 * an error dialog. While the prompt view is active, a background loop brings the B2C window to the
 * front once a second. Deactivating the view clears the shared cancellation source, which ends
 * that loop.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;

using System;
using System.Collections.Generic;
using System.Threading;
using ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using ConnectErrorMessageBuilder;
using HcpMissingRegion;
using ResetPassword;
using StateController;
using StateController.States;
using VisibilityProvider;
using Window;
using Galmeria.Phoenix.CommonUI.Support;
using global::Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using global::Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class UiFlowModule : Module
{
    private readonly Lazy<IRemoteAssistanceWindowController> remoteAssistanceWindowController;
    private readonly Lazy<IResetPasswordWindowController> resetPasswordWindowController;
    private readonly Lazy<IHcpMissingRegionWindowController> hcpMissingRegionWindowController;
    private readonly Lazy<IConfirmationService> confirmationService;
    private readonly Lazy<IPhoenixStringResolver> phoenixStringResolverLazy;
    private readonly Lazy<IRemoteAssistanceConnectErrorMessageBuilder> remoteAssistanceConnectErrorMessageBuilder;
    private readonly Lazy<IViewController> viewController;
    private readonly Lazy<ITaskService> taskService;
    /// <summary>
    /// Shared between the front-raising loop and CancelB2CWindowCts. A null value tells a running
    /// loop to stop.
    /// </summary>
    private CancellationTokenSource b2CWindowCts;
    private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
    private readonly Lazy<IWindowInteroperabilityHelper> windowInteroperabilityHelper;

    [ImportingConstructor]
    public UiFlowModule(
        Lazy<IViewController> viewController,
        Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
        Lazy<IResetPasswordWindowController> resetPasswordWindowController,
        Lazy<IHcpMissingRegionWindowController> hcpMissingRegionWindowController,
        Lazy<IRemoteAssistanceWindowController> remoteAssistanceWindowController,
        Lazy<IConfirmationService> confirmationService,
        Lazy<IPhoenixStringResolver> phoenixStringResolverLazy,
        Lazy<IRemoteAssistanceConnectErrorMessageBuilder> remoteAssistanceConnectErrorMessageBuilder,
        Lazy<IWindowInteroperabilityHelper> windowInteroperabilityHelper,
        Lazy<ITaskService> taskService,
        IModuleSupport moduleSupport) : base(moduleSupport)
    {
        this.viewController = viewController;
        this.remoteAssistanceStateController = remoteAssistanceStateController;
        this.resetPasswordWindowController = resetPasswordWindowController;
        this.hcpMissingRegionWindowController = hcpMissingRegionWindowController;
        this.remoteAssistanceWindowController = remoteAssistanceWindowController;
        this.confirmationService = confirmationService;
        this.phoenixStringResolverLazy = phoenixStringResolverLazy;
        this.remoteAssistanceConnectErrorMessageBuilder = remoteAssistanceConnectErrorMessageBuilder;
        this.windowInteroperabilityHelper = windowInteroperabilityHelper;
        this.taskService = taskService;
    }

    public override void Initialize()
    {
        // State changes are handled on the UI thread because they open and close windows. The
        // other subscriptions use the default event thread.
        this.SubscribeToEvent<RemoteAssistanceStateChangedEvent>(this.OnRemoteAssistanceStateChanged, EventThread.UiThread);
        this.SubscribeToEvent<RemoteAssistanceUiReadyForLoginEvent>(this.OnRemoteAssistanceUiReadyForLogin);
        this.SubscribeToEvent<AfterNewViewActivated>(this.OnAfterNewViewActivated);
        this.SubscribeToEvent<ViewDeactivatedEvent>(this.OnViewDeactivatedEvent);
    }

    private async void BringB2CToFront()
    {
        // If a source already exists it is reused, so a loop started while another one is running
        // shares the same stop signal.
        this.b2CWindowCts ??= new CancellationTokenSource();

        // The property pattern fails on null as well as on cancellation, so clearing the field is
        // enough to end the loop at its next check.
        while (this.b2CWindowCts is { IsCancellationRequested: false })
        {
            windowInteroperabilityHelper.Value.BringB2CToFront();
            // The delay gets no cancellation token, so stopping can take up to one more second
            // after the field is cleared.
            await taskService.Value.Delay(1000, default(CancellationToken));
        }
    }

    private void OnAfterNewViewActivated(AfterNewViewActivated activated)
    {
        if (activated.ViewName == "RemoteAssistancePromptView")
        {
            // Starts the front-raising loop each time the prompt view becomes active.
            this.taskService.Value.Run(this.BringB2CToFront, default(CancellationToken));
        }
    }

    private void OnViewDeactivatedEvent(ViewDeactivatedEvent deactivated)
    {
        if (deactivated.ViewName == "RemoteAssistancePromptView")
        {
            this.CancelB2CWindowCts();
        }
    }

    private void OnRemoteAssistanceUiReadyForLogin(RemoteAssistanceUiReadyForLoginEvent obj)
    {
        // Login begins only once the prompt UI reports that it is ready.
        this.remoteAssistanceStateController.Value.ExecuteLogin();
    }

    private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
    {
        switch (e.NewState)
        {
            // Pre-login states close any reset-password window and show the connecting popup.
            // ShowConnectingPopup does nothing if the popup is already active.
            case BeforeLoggedInState:
            case UpdatingConfigurationState:
            case LoggingInState:
                this.CloseResetPasswordWindow();
                this.ShowConnectingPopup();
                break;
            // Once connecting has progressed, the popup is closed and the communicator window is
            // opened with the current state. If the window is already open, it stays open and does
            // not receive the new state.
            case BeforeConnectedState:
            case BeforeVisitDisconnectingState:
            case BeforeTinnitusAcknowledgementState:
            case CheckEndUserRegionState:
            case NotMatchingEndUserRegionState:
            case AudioVideoSelectionState:
                this.CloseConnectingPopup();
                this.OpenCommunicatorWindow(e.NewState);
                break;
            // Cleanup and off states close every window and popup this module manages.
            case CleanupState:
            case OffState:
                this.CloseMissingRegiondWindow();
                this.CloseResetPasswordWindow();
                this.CloseCommunicatorWindow();
                this.CloseConnectingPopup();
                break;
            // An error closes the communicator and the popup before showing a dialog whose Ok
            // button turns Remote Assistance off.
            case ErrorState errorState:
                this.CloseCommunicatorWindow();
                this.CloseConnectingPopup();
                this.ShowConnectionErrorPopup(errorState.RemoteAssistanceConnectErrorCode);
                break;
            // Only the communicator is closed here, so a connecting popup that is still open stays
            // open while the mismatch dialog is shown.
            case VersionNegotiationErrorState versionNegotiationErrorState:
                this.CloseCommunicatorWindow();
                this.ShowVersionNegotiationMismatchPopup(versionNegotiationErrorState);
                break;
            // States not listed here leave the UI unchanged.
            case HcpMissingRegionState:
                this.OpenMissingRegionWindow();
                break;
            case ResetPasswordState:
                this.OpenResetPasswordWindow();
                break;
        }
    }

    private void OpenCommunicatorWindow(RemoteAssistanceStateBase remoteAssistanceState)
    {
        // The IsOpened guard makes repeated state events harmless; the same guard is used by each
        // open and close helper below.
        if (!this.remoteAssistanceWindowController.Value.IsOpened)
        {
            this.remoteAssistanceWindowController.Value.Open(remoteAssistanceState);
        }
    }

    private void CloseCommunicatorWindow()
    {
        if (this.remoteAssistanceWindowController.Value.IsOpened)
        {
            this.remoteAssistanceWindowController.Value.Close();
        }
    }

    private void ShowConnectingPopup()
    {
        // Checking the active views first keeps the prompt view from being activated twice.
        if (!this.viewController.Value.IsInActiveViews("RemoteAssistancePromptView"))
        {
            this.viewController.Value.ActivateView("RemoteAssistancePromptView");
        }
    }

    private void CloseConnectingPopup()
    {
        if (this.viewController.Value.IsInActiveViews("RemoteAssistancePromptView"))
        {
            this.viewController.Value.CloseView("RemoteAssistancePromptView");
        }
    }

    private void ShowConnectionErrorPopup(RemoteAssistanceCloudOperationResult errorCode)
    {
        // Picks the dialog title from the error code. Example: RemoteAssistanceCloudNotLoggedIn
        // maps to "String.Ra.ServiceNotAvailable", and any unlisted code falls back to the generic
        // error title.
        Func<string> stringResolver = errorCode switch
        {
            RemoteAssistanceCloudOperationResult.RemoteAssistanceCloudAvailability
              or RemoteAssistanceCloudOperationResult.RemoteAssistanceCloudNotLoggedIn
                => this.phoenixStringResolverLazy.Value.GetStringResolver("String.Ra.ServiceNotAvailable"),

            RemoteAssistanceCloudOperationResult.RemoteAssistanceCloudHcpRoleNotAssigned
              => this.phoenixStringResolverLazy.Value.GetStringResolver("String.Ra.HcpRoleIsNotAssigned"),

            _ => this.phoenixStringResolverLazy.Value.GetStringResolver("String.Ra.Panel.ErrorDialog.Title"),
        };

        // Title and message are supplied as delegates, so their text is produced when the dialog
        // asks for it. The message comes from the error-message builder.
        this.confirmationService.Value.RequestConfirmation(
            new Dictionary<string, Action>
            {
                ["Ok"] = () =>
                {
                    this.remoteAssistanceStateController.Value.TurnOff();
                },
            },
            stringResolver,
            () => this.remoteAssistanceConnectErrorMessageBuilder.Value.Build(errorCode, false),
            Severity.Error);
    }

    private void ShowVersionNegotiationMismatchPopup(VersionNegotiationErrorState versionNegotiationErrorState)
    {
        // Reset and downgrade actions show the version-issue message. KeepVersion chooses its
        // message by whether the HCP side has the greater versions.
        switch (versionNegotiationErrorState.NegotiatedVersion.Action)
        {
            case Galmeria.RemoteAssistance.CloudSessionInterface.VersionNegotiationAction.ResetVersion:
            case Galmeria.RemoteAssistance.CloudSessionInterface.VersionNegotiationAction.DowngradeVersion:
                this.ShowVersionNegotiationMismatch(resetVersionChanged: true);
                break;
            case Galmeria.RemoteAssistance.CloudSessionInterface.VersionNegotiationAction.KeepVersion:
                this.ShowVersionNegotiationMismatch(
                   hcpVersionIsNewer: versionNegotiationErrorState.NegotiatedVersion.SupportedVersions.HcpHasGreaterVersions);
                break;
            // Any other action throws from inside the state-change handler.
            default:
                throw new ArgumentException($"Not supported version negotiation action: {versionNegotiationErrorState.NegotiatedVersion.Action}");
        }
    }

    /// <summary>
    /// resetVersionChanged takes precedence over hcpVersionIsNewer. Example: KeepVersion with
    /// HcpHasGreaterVersions false selects the message saying the end-user version is newer.
    /// </summary>
    private void ShowVersionNegotiationMismatch(bool resetVersionChanged = false, bool hcpVersionIsNewer = false)
      => this.confirmationService.Value.RequestConfirmation(
        new Dictionary<string, Action>
            {
                ["Ok"] = () =>
                {
                    this.remoteAssistanceStateController.Value.TurnOff();
                },
            },
          "String.Ra.Panel.VersionNegotiationIssue.Title",
          resetVersionChanged
               ? "String.Ra.Panel.VersionIssue.Message"
               : hcpVersionIsNewer
                    ? "String.Ra.Panel.VersionNegotiationResetNoCommonVersionHcpVersionIsNewer.Message"
                    : "String.Ra.Panel.VersionNegotiationResetNoCommonVersionEndUserVersionIsNewer.Message");

    private void OpenResetPasswordWindow()
    {
        if (!this.resetPasswordWindowController.Value.IsOpened)
        {
            this.resetPasswordWindowController.Value.Open();
        }
    }

    private void CloseResetPasswordWindow()
    {
        if (this.resetPasswordWindowController.Value.IsOpened)
        {
            this.resetPasswordWindowController.Value.Close();
        }
    }

    private void OpenMissingRegionWindow()
    {
        if (!this.hcpMissingRegionWindowController.Value.IsOpened)
        {
            this.hcpMissingRegionWindowController.Value.Open();
        }
    }

    private void CloseMissingRegiondWindow()
    {
        if (this.hcpMissingRegionWindowController.Value.IsOpened)
        {
            this.hcpMissingRegionWindowController.Value.Close();
        }
    }

    private void CancelB2CWindowCts()
    {
        if (this.b2CWindowCts != null)
        {
            // The source is dropped without calling Cancel. A running loop stops because its
            // pattern check fails on null.
            this.b2CWindowCts = null;
        }
    }
}
