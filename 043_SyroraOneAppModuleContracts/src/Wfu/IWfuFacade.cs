/*
 * Parameterized start taking WfuParameter, a synchronous IsSupported flag, and an observable
 * stream of WfuState values.
 */
namespace Syrora.OneApp.Module.Contracts.Wfu;

public interface IWfuFacade : IModuleFacade<WfuParameter>
{
  bool IsSupported { get; }
  IObservable<WfuState> State { get; }
}
