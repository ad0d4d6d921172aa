/*
 * Immutable holder of a nullable remote-mic flag, compared and hashed by that flag alone, so equal
 * flags give equal objects.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.RemoteMic;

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
        return RemoteMicEnabled.GetHashCode();
    }

    public override bool Equals(object? obj)
    {
        if (obj is not WatchRemoteMic objA)
            return false;

        // Lifted nullable equality: two null flags compare equal, while null against true or false
        // is unequal.
        return this.RemoteMicEnabled == objA.RemoteMicEnabled;
    }
}
