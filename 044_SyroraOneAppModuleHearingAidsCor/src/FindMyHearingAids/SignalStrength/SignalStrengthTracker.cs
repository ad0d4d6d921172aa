/*
 * Exposes hearing-aid signal data as an observable. Each Subscribe calls GetHiDataObservable
 * again, attaches the observer and returns that subscription for the caller to dispose.
 */
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.SignalStrength;

public partial class SignalStrengthTracker : ISignalStrengthTracker
{
    private readonly IRssiProvider _rssiProvider;

    public SignalStrengthTracker(IRssiProvider rssiProvider)
    {
        _rssiProvider = rssiProvider;
    }

    public IDisposable Subscribe(IObserver<HiData<int?>> observer)
    {
        return GetHiDataObservable()
            .Subscribe(observer);
    }
}
