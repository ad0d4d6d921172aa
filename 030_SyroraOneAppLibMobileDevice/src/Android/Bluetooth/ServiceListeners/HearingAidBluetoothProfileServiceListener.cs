/*
 * A profile service listener that releases the proxy at once. When Android delivers it, the proxy
 * is closed through the adapter using the profile type given at construction, not the profile
 * argument. Disconnection does nothing.
 */
using Java.Lang;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.ServiceListeners;

public sealed class HearingAidBluetoothProfileServiceListener : Java.Lang.Object, IBluetoothProfileServiceListener
{
    private readonly BluetoothAdapter _bluetoothAdapter;
    private readonly ProfileType _profileType;

    public HearingAidBluetoothProfileServiceListener(BluetoothAdapter adapter, ProfileType profileType)
    {
        this._bluetoothAdapter = adapter;
        this._profileType = profileType;
    }

    public void OnServiceConnected(ProfileType profile, IBluetoothProfile? proxy)
    {
        this._bluetoothAdapter.CloseProfileProxy(this._profileType, proxy);
    }

    public void OnServiceDisconnected(ProfileType profile)
    {
    }
}
