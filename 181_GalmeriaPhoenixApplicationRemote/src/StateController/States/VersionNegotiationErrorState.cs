/*
 * Holds the negotiated version that caused a version error, and disconnects as soon as the state
 * is entered, using a new request id. Its configuration, exported as a singleton, handles only
 * session close and turn-off. Both close the window, disconnect and turn off. The text form lists
 * the negotiated action and all four supported version lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.Triggers;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.Composition;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public sealed class VersionNegotiationErrorState : RemoteAssistanceStateBase
    {
        public VersionNegotiationErrorState(RemoteAssistanceNegotiatedVersion negotiatedVersion)
        {
            // A null negotiated version is rejected here because ToString reads it without a
            // check.
            NegotiatedVersion = negotiatedVersion ?? throw new ArgumentNullException(nameof(negotiatedVersion));
        }

        public RemoteAssistanceNegotiatedVersion NegotiatedVersion { get; }

        public override string ToString()
        {
            return $"{nameof(VersionNegotiationErrorState)}: [{nameof(NegotiatedVersion)}: " +
                   $"({nameof(NegotiatedVersion.Action)}: {NegotiatedVersion.Action}, " +
                   $"{nameof(NegotiatedVersion.SupportedVersions.EndUserBlVersions)}: {string.Join(", ", NegotiatedVersion.SupportedVersions?.EndUserBlVersions ?? new List<Version>())}, " +
                   $"{nameof(NegotiatedVersion.SupportedVersions.EndUserHalVersions)}: {string.Join(", ", NegotiatedVersion.SupportedVersions?.EndUserHalVersions ?? new List<Version>())}, " +
                   $"{nameof(NegotiatedVersion.SupportedVersions.HcpBlVersions)}: {string.Join(", ", NegotiatedVersion.SupportedVersions?.HcpBlVersions ?? new List<Version>())}, " +
                   $"{nameof(NegotiatedVersion.SupportedVersions.HcpHalVersions)}: {string.Join(", ", NegotiatedVersion.SupportedVersions?.HcpHalVersions ?? new List<Version>())}, " +
                   $")" +
                   "]";
        }
    }

    [Export(typeof(IConfigureRemoteAssistanceState), IsSingleton = true)]
    public class VersionNegotiationErrorStateStateConfiguration : ConfigureRemoteAssistanceStateBase<VersionNegotiationErrorState>
    {
        public override IStateConfiguration<RemoteAssistanceStateBase, object> Configure(RemoteAssistanceStateMachineConfigurationContext c)
        {
            return CreateConfiguration()
                .OnEnter((s) =>
                {
                    // The request id is not stored, so no later event is matched against it.
                    Disconnect(c, Guid.NewGuid());
                })
                .Transition<SessionClosedEvent>((s, e) => CloseWindowDisconnectAndTurnOff())
                .Transition<TurnOffCommand>((s, e) => CloseWindowDisconnectAndTurnOff());
        }
    }
}
