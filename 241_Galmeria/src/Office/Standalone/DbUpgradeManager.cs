/*
 * Brings a standalone database from its current schema version to a target version by chaining
 * upgrade steps. The constructor loads the step list once from VersionUpgraderProvider. DoUpgrade
 * finds the step whose FromVersion equals the current version and runs it. It then follows each
 * step's ToVersion to the next step until it has run the step that ends at the target, passing
 * itself to every step as the logger. When no step starts at the current version, both versions
 * are parsed as major.minor, and the call returns without work only if the database is already at
 * a compatible level.
 */
#region Usings

#region System usings

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Globalization;

#endregion

#region Other usings

using Galmeria.Phoenix.ApplicationService.LoggingService;

#endregion

#endregion

namespace Galmeria.Office.Standalone
{
    public class DbUpgradeManager : ILoggable
    {
        private readonly IList<UpgradeDefinition> upgradeDefinitions;

        public ILogging Logging { get; private set; }

        public DbUpgradeManager(ILogging logging)
        {
            Logging = logging;
            upgradeDefinitions = VersionUpgraderProvider.GetUpgraderDefinitions();
        }

        public void DoUpgrade(string currentVersion, string targetVersion, DbConnection connection)
        {
            UpgradeDefinition GetUpgradeFrom(string from)
            {
                // Takes the first match with an exact ordinal string comparison, so "4.1" and
                // "4.10" are different versions, and a duplicated FromVersion would hide every
                // later entry.
                return upgradeDefinitions.FirstOrDefault(definition => definition.FromVersion.Equals(from));
            }

            // Example: from "4.0" to "6.0", the loop runs 4.0→4.1 and 4.1→4.2. It stops once the
            // found step, 4.2→6.0, ends at the target, and that step then runs after the loop.
            UpgradeDefinition currentUpgradeDefinition = GetUpgradeFrom(currentVersion);
            if (currentUpgradeDefinition == null)
            {
                // Example: a database at "6.2" with target "6.1" has no step from 6.2; the majors
                // match and 1 ≤ 2, so nothing runs. "6.0" against "6.1" throws instead.
                if (AreVersionsCompatible(currentVersion, targetVersion))
                    return;

                throw new StandAloneDaoException(
                    "No upgrade definition found for Standalone Database current version " + currentVersion);
            }

            while (!currentUpgradeDefinition.ToVersion.Equals(targetVersion))
            {
                // Each upgrader commits its own transaction, so if a later step fails the earlier
                // steps stay applied and the stored version is the last one reached.
                if (!currentUpgradeDefinition.Upgrader.Upgrade(connection, this))
                {
                    throw new StandAloneDaoException(
                        "Exception while upgrading fromVersion version " + currentUpgradeDefinition.FromVersion +
                        " to version " + currentUpgradeDefinition.ToVersion);
                }

                string fromVersion = currentUpgradeDefinition.ToVersion;
                currentUpgradeDefinition = GetUpgradeFrom(fromVersion);
                if (currentUpgradeDefinition == null)
                {
                    throw new StandAloneDaoException(
                        "No Database upgrade definition found for fromVersion = " + fromVersion);
                }
            }

            if (!currentUpgradeDefinition.Upgrader.Upgrade(connection, this))
            {
                throw new StandAloneDaoException(
                    "Upgrading fromVersion version " + currentUpgradeDefinition.FromVersion +
                    " to version " + currentUpgradeDefinition.ToVersion + " failed");
            }
        }

        private static bool AreVersionsCompatible(string currentVersion, string targetVersion)
        {
            int majorVersionCurrent = GetMajorVersion(currentVersion);
            int majorVersionTarget = GetMajorVersion(targetVersion);
            int minorVersionCurrent = GetMinorVersion(currentVersion);
            int minorVersionTarget = GetMinorVersion(targetVersion);
            return majorVersionTarget == majorVersionCurrent && minorVersionTarget <= minorVersionCurrent;
        }

        private static int GetMajorVersion(string version)
        {
            string[] parts = version.Split('.');
            // Exactly two dot-separated parts are required, so "6" or "6.0.1" throw here, and a
            // non-numeric part such as "6.x" makes Convert.ToInt32 throw a FormatException.
            if (parts.Length != 2)
                throw new InvalidOperationException("Database version number in incorrect format");

            return Convert.ToInt32(parts[0], CultureInfo.InvariantCulture);
        }

        private static int GetMinorVersion(string version)
        {
            string[] parts = version.Split('.');
            if (parts.Length != 2)
                throw new InvalidOperationException("Database version number in incorrect format");

            return Convert.ToInt32(parts[1], CultureInfo.InvariantCulture);
        }
    }
}
