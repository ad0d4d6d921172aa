/*
 * Supplies the state machine variant name as a string.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.ConfigurationHelpers;

public interface IStateMachineVariantProvider
{
    public string Variant { get; }
}
