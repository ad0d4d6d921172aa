/*
 * Provides the shared base for classes that configure one remote-assistance state of the state
 * machine: subclasses implement Configure and build their transitions from the static helpers. The
 * helpers send session actions (connect, disconnect, end visit) to the remote assistance manager,
 * always with the context's fitting session id. They also map incoming events to target states,
 * namely cleanup, version negotiation error or HCP reconnect and connection-lost states.
 * Configurations names the state-machine variants that include the configuration, and the
 * controller module filters on it when building the machine.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.RemoteAssistance.CloudSessionInterface;

public abstract class ConfigureRemoteAssistanceStateBase<TState> : IConfigureRemoteAssistanceState
   where TState : RemoteAssistanceStateBase
{
   /// <summary>
   /// Virtual so a subclass can narrow the variants; BuildStateMachine adds a configuration only
   /// when this array contains the active variant name exactly.
   /// </summary>
   public virtual string[] Configurations { get; } = { "Default", "BATTests" };

   public abstract IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext context);

   protected static StateConfiguration<TState, RemoteAssistanceStateBase, object> CreateConfiguration()
   {
      return new StateConfiguration<TState, RemoteAssistanceStateBase, object>();
   }

   protected static void Connect(RemoteAssistanceStateMachineConfigurationContext c, string remoteAssistanceId, string brandName)
   {
      c.RemoteAssistanceManager.Connect(c.FittingSessionId, remoteAssistanceId, brandName, c.InstallationId);
   }

   protected static void Disconnect(RemoteAssistanceStateMachineConfigurationContext c, Guid guid)
   {
      c.RemoteAssistanceManager.Disconnect(c.FittingSessionId, guid);
   }

   protected static void EndVisit(RemoteAssistanceStateMachineConfigurationContext c)
   {
      c.RemoteAssistanceManager.EndVisit(c.FittingSessionId);
   }

   /// <summary>
   /// True only for a non-null version whose Action is negotiated from the remote or from both
   /// sides; a null version or any other action counts as wrong.
   /// </summary>
   protected static bool IsCorrectVersionNegotiated(RemoteAssistanceNegotiatedVersion? negotiatedVersion)
   {
      return negotiatedVersion is not null 
             && (negotiatedVersion.Action == VersionNegotiationAction.VersionNegotiatedFromRemote
                 || negotiatedVersion.Action == VersionNegotiationAction.VersionNegotiatedFromBothSides);
   }

   /// <summary>
   /// Unlike CloseWindowAndTurnOff, the cleanup still needs a remote-service disconnect and is
   /// handed a freshly generated Guid.
   /// </summary>
   protected static RemoteAssistanceStateBase CloseWindowDisconnectAndTurnOff()
   {
      return new CleanupState(RemoteServiceDisconnectStatus.Needed, UICleanupStatus.InProgress, Guid.NewGuid());
   }

   protected static RemoteAssistanceStateBase CloseWindowAndTurnOff()
   {
      return new CleanupState(RemoteServiceDisconnectStatus.Disconnected, UICleanupStatus.InProgress);
   }

   /// <summary>
   /// Returns the passed state unchanged when the version is acceptable, so a transition can use
   /// this and stay where it is.
   /// </summary>
   protected static RemoteAssistanceStateBase MoveToErrorIfWrongVersion(RemoteAssistanceStateBase state, BusinessTierFacade.RemoteAssistanceNegotiatedVersionChangedEvent e)
   {
      if (!IsCorrectVersionNegotiated(e.NegotiatedVersion))
      {
         return new VersionNegotiationErrorState(e.NegotiatedVersion);
      }

      return state;
   }

   /// <summary>
   /// Only the HCPReconnecting and HCPDisconnected statuses move to a new state, and both carry
   /// isInVisit into it; every other status returns s unchanged.
   /// </summary>
   protected static RemoteAssistanceStateBase HandleConnectionChangedIssue(
      RemoteAssistanceStateBase s,
      BusinessTierFacade.RemoteAssistanceConnectionChangedEvent e,
      RemoteAssistanceSessionContext sessionContext,
      bool isInVisit = false)
   {
      if (e.Status.Status == RemoteAssistanceConnectionStatus.HCPReconnecting)
      {
         return new HcpAutoReconnectState(sessionContext, isInVisit);
      }

      if (e.Status.Status == RemoteAssistanceConnectionStatus.HCPDisconnected)
      {
         return new HcpConnectionLostState(sessionContext, isInVisit);
      }

      return s;
   }
}
