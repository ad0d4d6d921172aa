/*
 * Extends IModuleFacade with an observable stream of boolean values named IsSupported.
 */
namespace Syrora.OneApp.Module.Contracts.HearingFitness;

public interface IHearingFitnessFacade : IModuleFacade
{
  IObservable<bool> IsSupported { get; }
}
