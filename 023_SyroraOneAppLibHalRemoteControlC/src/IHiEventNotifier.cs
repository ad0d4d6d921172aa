namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;

/// <summary>
/// The remote-control events the instruments raise (program, volume, streaming, battery, ...) as one stream.
/// </summary>
public interface IHiEventNotifier : IObservable<HiEvent>
{
}
