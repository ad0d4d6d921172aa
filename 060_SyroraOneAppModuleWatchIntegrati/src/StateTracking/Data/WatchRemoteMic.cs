/*
 * Wraps a nullable remote-mic flag with value equality, so null, true and false are three distinct
 * states.
 */
using System;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public sealed class WatchRemoteMic
{
    public WatchRemoteMic(bool? remoteMicEnabled)
    {
        RemoteMicEnabled = remoteMicEnabled;
    }

    public bool? RemoteMicEnabled { get; }

    public override string ToString()
    {
        return $"{RemoteMicEnabled} #{GetHashCode()}";
    }

    public override int GetHashCode()
    {
        // A null Nullable hashes to zero, the same as false, but Equals still tells them apart.
        return RemoteMicEnabled.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj is WatchRemoteMic other)
        {
            return RemoteMicEnabled.Equals(other.RemoteMicEnabled);
        }

        return false;
    }
}
