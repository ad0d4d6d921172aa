namespace Syrora.OneApp.Module.Contracts.RemoteAssistance;

/// <summary>
/// Starts the recovery of the hearing aids' fitting after an interrupted remote visit.
/// </summary>
public interface IFittingRecoveryFacade : IModuleFacade
{
}
