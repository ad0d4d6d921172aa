/*
 * Profile service listener passed to GetProfileProxy; both callbacks ignore the profile and the
 * proxy. The handle constructor lets the Android runtime wrap an existing Java instance.
 */
using Android.Bluetooth;
using Android.Runtime;

namespace Syrora.MpHal.MediumService.Android
{
    internal class BtProfileServiceListener : Java.Lang.Object, IBluetoothProfileServiceListener
    {
        public BtProfileServiceListener()
        {
        }

        public BtProfileServiceListener(nint handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy)
        {
        }
        public void OnServiceDisconnected(ProfileType profile)
        {
        }
    }
}
