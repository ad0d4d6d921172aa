/*
 * Writes spoken-notification package and conflict details to the debug log through extension
 * methods. Each method returns at once when debug logging is off, so the message strings are built
 * only when they will be written.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.SpokenNotifications;

namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

public static class SpokenNotificationLoggingExt
{
    public static void Log(this IEnumerable<SpoNoPackageIdentification> packages, ILoggable loggable, string methodName)
    {
        if (!loggable.Log().IsDebugEnabled)
        {
            return;
        }
        // Builds one message with a line per package and writes it as a single debug entry; an
        // empty sequence still logs the header alone.
        var debugLogMessage = $"\nSPONO: {methodName} Available packages \n";
        foreach (SpoNoPackageIdentification spokenNotificationPackage in packages)
        {
            debugLogMessage += $"Language {spokenNotificationPackage.Language} Version {spokenNotificationPackage.PackageVersion} Speaker {spokenNotificationPackage.SpeakerType}\n";
        }
        loggable.Log().Debug(debugLogMessage);
    }

    public static void LogConflicts(this SpokenNotificationPackages spokenNotificationPackages, ILoggable loggable)
    {
        if (!loggable.Log().IsDebugEnabled)
        {
            return;
        }

        // A debug entry is written in both cases: either the conflict list, with one line per
        // left/right pair, or a note that none were found.
        if (spokenNotificationPackages.SpokenNotificationConflicts.Any())
        {
            var debugLogMessage = "\nSPONO: DiscoverSpokenNotificationConflicts Found following SpoNo conflicts: \n";
            foreach (Sideable<SpokenNotificationConflictId> spokenConflict in spokenNotificationPackages.SpokenNotificationConflicts)
            {
                debugLogMessage += $"Left SpoNo conflict {spokenConflict.Left} - Right SpoNo conflict {spokenConflict.Right}\n";
            }

            loggable.Log().Debug(debugLogMessage);
        }
        else
        {
            loggable.Log().Debug("SPONO: No SpoNo conflicts found");
        }
    }

    public static void LogReadPackage(this SpokenNotificationPackages spokenNotificationPackages, ILoggable loggable)
    {
        if (!loggable.Log().IsDebugEnabled)
        {
            return;
        }
        // Unlike the other methods, this one writes a separate debug entry for each side yielded
        // by StrictSides().
        foreach (var side in spokenNotificationPackages.StrictSides())
        {
            var debugLogMessage = $"\nSPONO: ExtractPackageInformation(SIDE {side}) Package read from the HI\n";

            // The package details for this side supply the language, speaker, corruption flag and
            // new-version fields.
            var instance = spokenNotificationPackages.Value(side);
            debugLogMessage += $"Language: {instance.Language} " +
                               $"Version: {instance.NewVersion} " +
                               $"Speaker {instance.SpeakerType} " +
                               $"IsCorrupt {instance.PackageIsCorrupt} " +
                               $"New Version Available {instance.NewVersion}";

            loggable.Log().Debug(debugLogMessage);
        }
    }
}
