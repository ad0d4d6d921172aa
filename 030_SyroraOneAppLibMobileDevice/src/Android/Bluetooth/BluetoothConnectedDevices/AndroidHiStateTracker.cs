/*
 * Determines once, in the constructor, whether the system supports hearing-aid streaming. On
 * Android Q or later it asks the Bluetooth adapter for a HearingAid profile proxy. The stored
 * value is the boolean GetProfileProxy returns, which says whether the proxy request was accepted
 * and not whether a device is connected. Without an adapter, or on older versions, the value is
 * false. PairingState and the connection observable return default values.
 */
using Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.ServiceListeners;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.BluetoothConnectedDevices;

public sealed class AndroidHiStateTracker : IHearingInstrumentsStateTracker
{
    private readonly INativeServiceProvider _bluetoothManagerProvider;

    public bool IsHiStreamingSupportedBySystem { get; set; }

    public AndroidHiStateTracker(INativeServiceProvider bluetoothManagerProvider)
    {
        this._bluetoothManagerProvider = bluetoothManagerProvider;
        this.CheckHiStreamingSupport();
    }

    private void CheckHiStreamingSupport()
    {
        var adapter = this._bluetoothManagerProvider.BluetoothAdapter;

        if (adapter is null)
        {
            this.IsHiStreamingSupportedBySystem = false;

            return;
        }

        if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Q))
        {
            var profileListener =
                new HearingAidBluetoothProfileServiceListener(adapter, ProfileType.HearingAid);

            // The listener closes the proxy as soon as it arrives, so only the acceptance of this
            // request is used.
            this.IsHiStreamingSupportedBySystem = adapter.GetProfileProxy(Platform.CurrentActivity,
                profileListener, ProfileType.HearingAid);

            return;
        }

        this.IsHiStreamingSupportedBySystem = false;
    }

    public BondedHearingInstruments? PairingState => default;
    public IObservable<bool> HearingInstrumentsConnectedObservable => default!;
}
