/*
 * Base of a set of connection states in which callers branch by passing one delegate per case, and
 * each subclass invokes only the delegate that matches itself. MatchConnected has no initialized
 * case, and ConnectedInitializedState inherits ConnectedState's version, so it reaches the
 * connected delegate.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.MediumService.Common.Android.Device.State
{
    public abstract class BluetoothLEDeviceState
    {
        public abstract void Match(
            Action<DisconnectedState> whenDisconnected,
            Action<ConnectedState> whenConnected,
            Action<ConnectedInitializedState> whenConnectedInitialized);

        public abstract T Match<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected,
            Func<ConnectedInitializedState, T> whenConnectedInitialized);

        public abstract T MatchConnected<T>(
            Func<DisconnectedState, T> whenDisconnected,
            Func<ConnectedState, T> whenConnected);
    }
}
