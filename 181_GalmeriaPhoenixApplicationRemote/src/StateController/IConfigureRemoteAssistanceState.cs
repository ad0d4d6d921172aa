/*
 * Builds the configuration of one remote assistance state from a shared context; Configurations
 * holds the configuration names it is used for.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.StateMachine.Definition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController;

public interface IConfigureRemoteAssistanceState
{
    string[] Configurations { get; }

    IStateConfiguration<RemoteAssistanceStateBase, object> Configure(
        RemoteAssistanceStateMachineConfigurationContext context);
}
