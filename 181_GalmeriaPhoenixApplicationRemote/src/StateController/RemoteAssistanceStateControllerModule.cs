/*
 * Turns the public remote-assistance commands and the subscribed business-tier events into
 * triggers for one state machine, and exposes the resulting status. The machine is built in
 * Initialize from the injected state configurations that list the active variant, and it starts in
 * OffState. Each state change is posted to the UI context, which publishes state and on/off
 * events, recomputes the blocking flag and asks for refreshes of the registered conditions.
 * Initialize has to run before any command, because the machine field is unset until then; IsOff
 * and IsVisitStarted test for that case.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.Acknowledgements;
using Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus;
using Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId;
using Galmeria.Phoenix.Application.RemoteAssistance.InstallationId;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.ConfigurationHelpers;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Runner;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.RemoteAssistance.CloudSessionInterface;

/// <summary>
/// One singleton instance serves all three exported contracts, so controller commands and status
/// queries share the same state machine.
/// </summary>
[Export(typeof(IRemoteAssistanceStateController), typeof(IRemoteAssistanceStatus), typeof(IPhoenixModule), IsSingleton = true)]
public class RemoteAssistanceStateControllerModule : Module, IRemoteAssistanceStateController, IRemoteAssistanceStatus
{
   private readonly Lazy<IRemoteAssistanceConnectionStatus> remoteAssistanceConnectionStatus;
   private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;
   private readonly Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider;

   /// <summary>
   /// Holds every injected configuration; BuildStateMachine keeps only those whose Configurations
   /// contain the active variant.
   /// </summary>
   private readonly IEnumerable<IConfigureRemoteAssistanceState> stateConfigurations;
   private readonly Lazy<IStateMachineVariantProvider> stateMachineVariantProvider;
   private readonly Lazy<IRemoteAssistanceTinnitusAcknowledgement> remoteAssistanceTinnitusAcknowledgement;
   private readonly Lazy<IAppConfiguration> appConfiguration;
   private readonly Lazy<IRemoteAssistanceInstallationIdProvider> remoteAssistanceInstallationIdProvider;
   private readonly Lazy<ICapabilitiesService> capabilitiesService;
   private readonly Lazy<IDataLocationFeatureToggle> dataLocationFeatureToggle;

   /// <summary>
   /// Unset until Initialize; a command triggered before then dereferences null.
   /// </summary>
   private StateMachineRunner<RemoteAssistanceStateBase, object> stateMachine = null!;
   /// <summary>
   /// Backing field for IsBlockingExecution; it is written only through the setter, which publishes
   /// changes.
   /// </summary>
   private bool isRemoteAssistanceBlockingExecution;

   [ImportingConstructor]
   public RemoteAssistanceStateControllerModule(
      Lazy<IRemoteAssistanceConnectionStatus> remoteAssistanceConnectionStatus,
      Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
      Lazy<IRemoteAssistanceFittingSessionIdProvider> remoteAssistanceFittingSessionIdProvider,
      IEnumerable<IConfigureRemoteAssistanceState> stateConfigurations,
      Lazy<IStateMachineVariantProvider> stateMachineVariantProvider,
      Lazy<IRemoteAssistanceTinnitusAcknowledgement> remoteAssistanceTinnitusAcknowledgement,
      Lazy<IAppConfiguration> appConfiguration,
      Lazy<IRemoteAssistanceInstallationIdProvider> remoteAssistanceInstallationIdProvider,
      Lazy<ICapabilitiesService> capabilitiesService,
      Lazy<IDataLocationFeatureToggle> dataLocationFeatureToggle,
      IModuleSupport moduleSupport)
      : base(moduleSupport)
   {
      this.remoteAssistanceConnectionStatus = remoteAssistanceConnectionStatus;
      this.remoteAssistanceManager = remoteAssistanceManager;
      this.remoteAssistanceFittingSessionIdProvider = remoteAssistanceFittingSessionIdProvider;
      this.stateMachineVariantProvider = stateMachineVariantProvider;
      this.stateConfigurations = stateConfigurations;
      this.remoteAssistanceTinnitusAcknowledgement = remoteAssistanceTinnitusAcknowledgement;
      this.appConfiguration = appConfiguration;
      this.remoteAssistanceInstallationIdProvider = remoteAssistanceInstallationIdProvider;
      this.capabilitiesService = capabilitiesService;
      this.dataLocationFeatureToggle = dataLocationFeatureToggle;
   }

   public override void Initialize()
   {
      // These condition names must stay identical to the list in RefreshConditions, otherwise the
      // refresh suggestions name no registered condition.
      this.RegisterCondition("RemoteAssistanceDisabled", _ => this.IsOff);
      this.RegisterCondition("RemoteAssistanceEnabled", _ => !this.IsOff);
      this.RegisterCondition("RemoteAssistanceIsBeforeVisit", _ => !this.IsVisitStarted);

      // Handlers run on any thread and feed the machine directly; only the state-change publishing
      // below is marshalled to the UI thread.
      this.SubscribeToEvent<RemoteAssistanceUpdateConfigurationCompletedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceLogOnRequestCompletedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceStartVisitCompletedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceConnectCompletedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceConnectionChangedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistancePartnerConnectionStatusChangedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceNegotiatedVersionChangedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistancePatientSideDetectionResultReceivedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistancePasswordResetRequestCompletedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceDisconnectCompletedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceToggleStateChangedEvent>(this.HandleEvent, EventThread.Any);
      // Session-closed events pass through a filter on the fitting session id before reaching the
      // machine.
      this.SubscribeToEvent<SessionClosedEvent>(this.HandleSessionClosedEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistancePartnerRegionCheckedEvent>(this.HandleEvent, EventThread.Any);
      this.SubscribeToEvent<RemoteAssistanceIsConnectionOkChangedEvent>(this.OnRemoteAssistanceIsConnectionOkChanged, EventThread.UIThread);

      // The variant string selects which configurations BuildStateMachine includes.
      stateMachine = this.BuildStateMachine(this.stateMachineVariantProvider.Value.Variant);

      stateMachine.CurrentStateChanged += (_, e)
         => this.PublishRemoteStateChangeEvent(e);
   }

   private void PublishRemoteStateChangeEvent(CurrentStateChangedEventArgs<RemoteAssistanceStateBase> e)
   {
      // Posting queues the work on the UI context at Normal priority, so subscribers see these
      // events after the transition has completed and on the UI thread.
      this.UiSynchronizationContext.Post(() =>
      {
         this.PublishEvent(new RemoteAssistanceStateChangedEvent
         {
            NewState = e.CurrentState
         });

         // Publishes only when exactly one side of the change is OffState: Off to Connecting
         // publishes, Connecting to Visit does not. IsOff is read when the posted callback runs.
         if (e.CurrentState is OffState && !(e.PreviousState is OffState)
             || !(e.CurrentState is OffState) && e.PreviousState is OffState)
         {
            this.PublishEvent(new RemoteAssistanceOnOffChangedEvent
            {
               IsRemoteAssistanceOff = this.IsOff
            });
         }

         // Blocking is recomputed before the conditions are refreshed, on every state change.
         this.UpdateIsRemoteAssistanceBlockingExecution();
         this.RefreshConditions();
      }, DispatcherPriority.Normal);
   }

   private void HandleSessionClosedEvent(SessionClosedEvent e)
   {
      // Events for any other fitting session are dropped.
      if (e.FittingSessionId == this.remoteAssistanceFittingSessionIdProvider.Value.FittingSessionId)
      {
         this.HandleEvent(e);
      }
   }

   /// <summary>
   /// The reconnect and connection-lost states carry whether a visit was active; VisitState and
   /// PatientConnectionIssueDuringVisitState always count as in-visit, and every other state counts
   /// as not in visit.
   /// </summary>
   private static bool IsInVisit(RemoteAssistanceStateBase state)
   {
      if (state is HcpManualReconnectingState hcpManualReconnectingState)
      {
         return hcpManualReconnectingState.WasInVisit;
      }

      if (state is HcpAutoReconnectState autoReconnectState)
      {
         return autoReconnectState.WasInVisit;
      }

      if (state is VisitState)
      {
         return true;
      }

      if (state is PatientConnectionIssueDuringVisitState)
      {
         return true;
      }

      if (state is HcpConnectionLostState hcpConnectionLostState)
      {
         return hcpConnectionLostState.WasVisitStarted;
      }

      return false;
   }

   /// <summary>
   /// Applies KeepForNextState for the four partner-side event types to the given state and returns
   /// the same configuration, so GatherCloudState can chain onto it.
   /// </summary>
   private static StateConfiguration<TConfiguredState, RemoteAssistanceStateBase, object> GatherPartnerSideCloudState<TConfiguredState>(
      StateConfiguration<TConfiguredState, RemoteAssistanceStateBase, object> stateConfiguration)
      where TConfiguredState : RemoteAssistanceStateBase
   {
      stateConfiguration
         .KeepForNextState<RemoteAssistanceStartVisitCompletedEvent>()
         .KeepForNextState<RemoteAssistanceNegotiatedVersionChangedEvent>()
         .KeepForNextState<RemoteAssistancePartnerConnectionStatusChangedEvent>()
         .KeepForNextState<RemoteAssistancePatientSideDetectionResultReceivedEvent>();
      return stateConfiguration;
   }

   /// <summary>
   /// Adds the connection-changed event on top of the partner-side set, for five event types in
   /// total.
   /// </summary>
   private static void GatherCloudState<TConfiguredState>(
      StateConfiguration<TConfiguredState, RemoteAssistanceStateBase, object> stateConfiguration)
      where TConfiguredState : RemoteAssistanceStateBase
   {
      GatherPartnerSideCloudState(stateConfiguration).KeepForNextState<RemoteAssistanceConnectionChangedEvent>();
   }

   private StateMachineRunner<RemoteAssistanceStateBase, object> BuildStateMachine(string configuration)
   {
      var builder = new StateMachineDefinitionBuilder<RemoteAssistanceStateBase, object>();

      // One context is shared by all configurations; it receives the Lazy wrappers, so no provider
      // is resolved here.
      var configurationContex = new RemoteAssistanceStateMachineConfigurationContext(
         this.remoteAssistanceFittingSessionIdProvider,
         this.remoteAssistanceManager,
         this.remoteAssistanceTinnitusAcknowledgement,
         this.appConfiguration,
         this.remoteAssistanceInstallationIdProvider,
         this.capabilitiesService,
         this.dataLocationFeatureToggle);

      // Example: with variant "BATTests", every configuration keeping the default array is
      // included, while one overriding Configurations to { "Default" } is skipped.
      foreach (var stateConfiguration in stateConfigurations)
      {
         if (stateConfiguration.Configurations.Contains(configuration))
         {
            builder.AddConfiguration(stateConfiguration.Configure(configurationContex));
         }
      }

      // These run after the selected configurations were added, extending their states: Connecting
      // and manual reconnecting gather all five event types, auto-reconnect omits
      // connection-changed, and the during-visit patient issue state keeps only the negotiated
      // version event.
      GatherCloudState(builder.Configure<ConnectingState>());
      GatherCloudState(builder.Configure<HcpManualReconnectingState>());
      GatherPartnerSideCloudState(builder.Configure<HcpAutoReconnectState>());
      builder.Configure<PatientConnectionIssueDuringVisitState>()
         .KeepForNextState<RemoteAssistanceNegotiatedVersionChangedEvent>();

      // Seven event types are ignored globally, outside the states that handle or keep them.
      builder.GlobalIgnore<RemoteAssistanceConnectionChangedEvent>();
      builder.GlobalIgnore<RemoteAssistanceNegotiatedVersionChangedEvent>();
      builder.GlobalIgnore<RemoteAssistancePartnerConnectionStatusChangedEvent>();
      builder.GlobalIgnore<RemoteAssistanceStartVisitCompletedEvent>();
      builder.GlobalIgnore<RemoteAssistancePatientSideDetectionResultReceivedEvent>();
      builder.GlobalIgnore<RemoteAssistanceDisconnectCompletedEvent>();
      builder.GlobalIgnore<RemoteAssistanceToggleStateChangedEvent>();

      // Every machine starts in OffState, so IsOff is true right after Initialize.
      return new StateMachineRunner<RemoteAssistanceStateBase, object>(new OffState(), builder.Build());
   }

   /// <summary>
   /// Forwards the event object itself as the trigger; the configurations decide which states react
   /// to its type.
   /// </summary>
   private void HandleEvent(object @event)
   {
      this.stateMachine.Trigger(@event);
   }

   /// <summary>
   /// Each command wraps the call in a command object and triggers the machine; in a state with no
   /// matching transition, the outcome depends on the runner.
   /// </summary>
   public void TurnOn()
   {
      this.stateMachine.Trigger(new StartCommand());
   }

   public void ExecuteLogin()
   {
      this.stateMachine.Trigger(new ExecuteLoginCommand());
   }

   public void TurnOff()
   {
      this.stateMachine.Trigger(new TurnOffCommand());
   }

   public void StartVisit()
   {
      this.stateMachine.Trigger(new StartVisitCommand());
   }

   public void Connect(string remoteAssistanceId)
   {
      this.stateMachine.Trigger(new ConnectCommand(remoteAssistanceId));
   }

   public void Reconnect()
   {
      this.stateMachine.Trigger(new ReconnectCommand());
   }

   public void Disconnect()
   {
      this.stateMachine.Trigger(new DisconnectCommand());
   }

   public void ResetPassword()
   {
      this.stateMachine.Trigger(new ResetPasswordCommand());
   }

   public void SubmitEmail(string email)
   {
      this.stateMachine.Trigger(new SubmitEmailCommand(email));
   }

   public void AcknowledgeTinnitusWarning()
   {
      this.stateMachine.Trigger(new AcknowledgeTinnitusWarningCommand());
   }

   public void SaveAudioVideoSelection()
   {
      this.stateMachine.Trigger(new SaveAudioVideoSelectionCommand());
   }

   public void WebView2NavigationFailed()
   {
      this.stateMachine.Trigger(new WebView2NavigationFailedCommand());
   }

   /// <summary>
   /// False before Initialize, because the machine is null.
   /// </summary>
   public bool IsVisitStarted => this.stateMachine != null && IsInVisit(this.stateMachine.CurrentState);

   /// <summary>
   /// True before Initialize, so the module reports off until the machine exists.
   /// </summary>
   public bool IsOff => this.stateMachine == null || this.stateMachine.CurrentState is OffState;

   /// <summary>
   /// Not blocking when off, or when in a visit with a good connection; Connecting is blocking, and
   /// so is a visit whose connection status reports not OK.
   /// </summary>
   private void UpdateIsRemoteAssistanceBlockingExecution()
   {
      var isRemoteAssistanceNotHandlingErrors = this.IsOff || (this.IsVisitStarted && this.remoteAssistanceConnectionStatus.Value.IsConnectionOk);
      this.IsBlockingExecution = !isRemoteAssistanceNotHandlingErrors;
   }

   public bool IsBlockingExecution
   {
      get => this.isRemoteAssistanceBlockingExecution;
      // The changed event fires only on a real flip, so repeated recomputation from state and
      // connection events publishes nothing extra.
      private set
      {
         if (this.isRemoteAssistanceBlockingExecution != value)
         {
            this.isRemoteAssistanceBlockingExecution = value;
            this.PublishEvent(new RemoteAssistanceBlockingExecutionChangedEvent());
         }
      }
   }

   private void OnRemoteAssistanceIsConnectionOkChanged(RemoteAssistanceIsConnectionOkChangedEvent remoteAssistanceIsConnectionOkChangedEvent)
   {
      this.UpdateIsRemoteAssistanceBlockingExecution();
   }

   private void RefreshConditions()
   {
      // Same three names as registered in Initialize.
      var conditionsToRefresh = new[]
      {
         "RemoteAssistanceDisabled",
         "RemoteAssistanceEnabled",
         "RemoteAssistanceIsBeforeVisit",
      };

      foreach (var conditionId in conditionsToRefresh)
      {
         this.PublishEvent(
            new ApplicationStateTransitionsForConditionRefreshSuggestedEvent
            {
               ConditionId = conditionId
            });
      }
   }
}
