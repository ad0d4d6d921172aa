/*
 * Exposes streaming state, quality and device observables, plus a HandleEvent for HiStateService
 * events.
 */
using Syrora.MpHal.MfDServiceManager;
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public interface IHiStateCallbackProcessor
{
    IObservable<HalStreamingState> StreamingStateObservable { get; }

    IObservable<HalStreamingQuality> StreamingQualityObservable { get; }

    IObservable<HalStreamingDevice> StreamingDeviceObservable { get; }

    /// <summary>
    /// Returns Unit rather than void, so the call can serve as a value, for example inside a
    /// Select.
    /// </summary>
    Unit HandleEvent(string port, MfdServiceEvent notification, HiStateService service);
}
