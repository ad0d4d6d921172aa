/*
 * A minimal Java-side listener for Bluetooth profile proxy requests, whose two callbacks ignore
 * the profile and the proxy. The handle constructor lets the Android runtime wrap an existing Java
 * instance.
 */
using Android.Bluetooth;
using Android.Runtime;
using Java.Lang;
using System;

namespace Syrora.MpHal.MediumService.Android
{
    class BtProfileServiceListener : Java.Lang.Object, IBluetoothProfileServiceListener
    {
        public BtProfileServiceListener()
        {
        }

        public BtProfileServiceListener(nint handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        #region IBluetoothProfileServiceListener

        public void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy)
        {
            //Not implemented
        }

        public void OnServiceDisconnected(ProfileType profile)
        {
            //Not implemented
        }
        #endregion
    }
}
