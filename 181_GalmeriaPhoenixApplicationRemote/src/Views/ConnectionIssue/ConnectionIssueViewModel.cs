/*
 * Turns the current remote-assistance state into what the connection-issue screen shows: the
 * header, loader visibility, the settings-save note and whether reconnecting is offered.
 * Initialize sets the fixed label keys and then calls SetState, which can also be called again
 * with later states. MapConnectionIssueType classifies the state, and SetState throws for any
 * state that does not map. The reconnect command is tied to the loader being hidden, and it asks
 * the state controller to reconnect.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.ConnectionIssue
{
   /// <summary>
   /// Exported for composition and built through the importing constructor.
   /// </summary>
   [Export(typeof (ConnectionIssueViewModel))]
   public class ConnectionIssueViewModel : NewUiThreadViewModelBase, IRemoteAssistanceStateBasedViewModel
   {
      /// <summary>
      /// Lazy defers resolving the controller until TryToReconnect is invoked.
      /// </summary>
      private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
      private readonly Lazy<IKnowConnectedSides>              knowConnectedSides;

      [ImportingConstructor]
      public ConnectionIssueViewModel(IViewModelSupport             viewModelSupport, Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController, Lazy<IKnowConnectedSides> knowConnectedSides )
         : base(viewModelSupport)
      {
         this.remoteAssistanceStateController = remoteAssistanceStateController;
         this.knowConnectedSides = knowConnectedSides;
      }

      public override void Initialize(object state)
      {
         base.Initialize(state);
         // These two keys are fixed; only the header key changes with the state.
         ReconnectingText.LabelKey =  "String.Ra.Communicator.ConnectionIssue.Reconnecting";
         SettingsSaveText.LabelKey = "String.Ra.Communicator.ConnectionIssue.LastSettingsSave";

         // A state that is not a RemoteAssistanceStateBase makes the cast throw. A null state
         // passes the cast, matches no case, maps to None, and SetState throws
         // ArgumentOutOfRangeException.
         SetState((RemoteAssistanceStateBase)state);
      }
      public void SetState(RemoteAssistanceStateBase state)
      {
         var connectionIssueType = MapConnectionIssueType(state);
         if (connectionIssueType == ConnectionIssueType.None)
         {
            throw new ArgumentOutOfRangeException(nameof(state));
         }

         // Example: HcpConnectionLostState maps to HcpOfflineTryReconnect, which hides the loader
         // and makes reconnecting available. The three other mapped types show the loader.
         IsConnectionIssueLoaderVisible = connectionIssueType != ConnectionIssueType.HcpOfflineTryReconnect;

         //set header text
         var isHcpOffline = connectionIssueType is ConnectionIssueType.HcpOfflineConnecting or ConnectionIssueType.HcpOfflineTryReconnect;
         // Both HCP types share the HCP-offline header, and both patient types share the
         // patient-offline header.
         ConnectionIssueHeader.LabelKey = isHcpOffline ? "String.Ra.Communicator.ConnectionIssue.HcpOffline.Header" : "String.Ra.Communicator.ConnectionIssue.PatientOffline.Header";

         IsSettingsSaveTextVisible = knowConnectedSides.IsAnySideConnected();
         // The ?. skips the refresh if AddCommands has not yet created the command; otherwise
         // availability is re-evaluated against the new loader visibility.
         TryToReconnectCommand?.Refresh();
      }

      protected override void AddCommands()
      {
         base.AddCommands();
         TryToReconnectCommand = new UICommand(
            TryToReconnect,
            () => true,
            IsTryToReconnectAvailable)
         {
            Id       = "RemoteAssistanceCommunicator.TryToReconnect",
            LabelKey = "String.Ra.Communicator.ConnectionIssue.ReconnectButton.Text"
         };
      }

      public IUICommand TryToReconnectCommand  { get; private set; }
      public UIDataItem ReconnectingText       { get; } = new UIDataItem();
      public UIDataItem SettingsSaveText       { get; } = new UIDataItem();
      public bool       IsSettingsSaveTextVisible
      {
         get => GetBackingValue<bool>(nameof(IsSettingsSaveTextVisible));
         private set => SetBackingValue(value, nameof(IsSettingsSaveTextVisible));
      }
      public bool IsConnectionIssueLoaderVisible
      {
         get => GetBackingValue<bool>(nameof(IsConnectionIssueLoaderVisible));
         private set => SetBackingValue(value, nameof(IsConnectionIssueLoaderVisible));
      }

      public UIDataItem ConnectionIssueHeader { get; } = new UIDataItem();

      #region Private commands and methods

      private void TryToReconnect()
      {
         remoteAssistanceStateController.Value.Reconnect();
      }

      private bool IsTryToReconnectAvailable()
      {
         return !IsConnectionIssueLoaderVisible;
      }

      #endregion Private commands and methods

      /// <summary>
      /// Checks the state's runtime type. Example: a PatientConnectionIssueDuringVisitState with
      /// status Unstable gives PatientOfflineUnstable, and any other status gives
      /// PatientOfflineDisconnected.
      /// </summary>
      private ConnectionIssueType MapConnectionIssueType(RemoteAssistanceStateBase state)
      {
         switch (state)
         {
            case PatientConnectionIssueDuringVisitState patientConnectionIssueState:
            {
               return patientConnectionIssueState.PatientConnectionStatus == BusinessLogic.RemoteAssistanceManager.ConnectionStatus.Unstable
                  ? ConnectionIssueType.PatientOfflineUnstable
                  : ConnectionIssueType.PatientOfflineDisconnected;
            }
            // Manual and automatic reconnecting both show the connecting variant with the loader
            // visible.
            case HcpManualReconnectingState:
            case HcpAutoReconnectState:
            {
               return ConnectionIssueType.HcpOfflineConnecting;
            }
            case HcpConnectionLostState:
            {
               return ConnectionIssueType.HcpOfflineTryReconnect;
            }
            // Any other type, and null, yields None, which SetState rejects.
            default:
               return ConnectionIssueType.None;
         }
      }
   }
}
