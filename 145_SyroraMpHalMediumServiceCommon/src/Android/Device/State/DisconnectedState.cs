/*
 * State with no data that routes every Match and MatchConnected call to the disconnected delegate.
 * The other delegates are never invoked, so callers may pass anything for them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.MediumService.Common.Android.Device.State
{
    public class DisconnectedState : BluetoothLEDeviceState
    {
        public override void Match(
            Action<DisconnectedState> whenDisconnected,
            Action<ConnectedState> whenConnected,
            Action<ConnectedInitializedState> whenConnectedInitialized)
        {
            whenDisconnected(this);
        }

        public override T Match<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected,
            Func<ConnectedInitializedState, T> whenConnectedInitialized)
        {
            return whenDisconnected(this);
        }

        public override T MatchConnected<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected)
        {
            // Callers that only separate connected from disconnected land here for this state.
            return whenDisconnected(this);
        }
    }
}
