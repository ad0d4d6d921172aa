/*
 * Maps each temporary-data location to the string key under which its packages are stored in the
 * session's binaural values.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.SpokenNotifications;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

internal static class SpoNoTemporaryDataLocationExtension
{
    public static string ToTemporaryDataKey(this SpoNoTemporaryDataLocation spoNoTemporaryDataLocation)
    {
        // Any value outside the defined names, such as one cast from an int, throws
        // ArgumentOutOfRangeException.
        return spoNoTemporaryDataLocation switch
        {
            SpoNoTemporaryDataLocation.Regular => "SpokenNotificationPackages",
            SpoNoTemporaryDataLocation.FirmwareUpgrade => "SpokenNotificationPackagesFirmwareUpgrade",
            _ => throw new ArgumentOutOfRangeException(nameof(spoNoTemporaryDataLocation), spoNoTemporaryDataLocation, null)
        };
    }
}

internal enum SpoNoTemporaryDataLocation
{
    Regular,
    FirmwareUpgrade,
    /// <summary>
    /// An alias with the same underlying value as FirmwareUpgrade, so it maps to the same key.
    /// </summary>
    FwUpgrade = FirmwareUpgrade,
}
