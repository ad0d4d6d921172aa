/*
 * Exposes three Auracast observables, for errors, stopped scanning and available sources. It also
 * has a HandleEvent that receives a service event with its port and AuracastService.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public interface IAuracastEventProcessor
{
    IObservable<HalAuracastError> AuracastErrorObservable { get; }

    IObservable<HalAuracastScanningStopped> AuracastScanningStoppedObservable { get; }

    IObservable<HalAuracastSourceAvailable> AuracastSourceAvailableObservable { get; }

    void HandleEvent(string port, MfdServiceEvent notification, AuracastService service);
}
