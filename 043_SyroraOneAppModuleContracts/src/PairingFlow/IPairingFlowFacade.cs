/*
 * Adds no members to IModuleFacade, typed here with PairingFlowCallbacks.
 */
namespace Syrora.OneApp.Module.Contracts.PairingFlow;

public interface IPairingFlowFacade : IModuleFacade<PairingFlowCallbacks>
{
}
