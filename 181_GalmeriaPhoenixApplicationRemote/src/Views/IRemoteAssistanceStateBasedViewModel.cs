/*
 * View models that are given a remote assistance state through SetState.
 */
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views;

public interface IRemoteAssistanceStateBasedViewModel
{
    void SetState(RemoteAssistanceStateBase state);
}
