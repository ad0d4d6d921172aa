/*
 * Reads a typed value from an MfdServiceEvent's Output dictionary by path key, reporting success
 * only when the stored value is a T.
 */
using System.Collections.Generic;
using Syrora.MpHal.MfDServiceManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

internal static class MfdServiceEventExtensions
{
    public static bool TryGetPathValue<T>(this MfdServiceEvent notification, string path, out T pathValue)
    {
        ((IReadOnlyDictionary<string, object>)notification.Output).TryGetValue(path, out var result);
        // A missing key and a stored null both fail here. A boxed long 5 read as int also fails,
        // since the is test does no numeric conversion.
        if (result is T pathT)
        {
            pathValue = pathT;
            return true;
        }

        pathValue = default!;
        return false;
    }
}
