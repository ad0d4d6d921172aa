/*
 * Supplies the fixed list of database upgrade steps that DbUpgradeManager consults.
 */
using System.Collections.Generic;

namespace Galmeria.Office.Standalone
{
    public static class VersionUpgraderProvider
    {
        public static IList<UpgradeDefinition> GetUpgraderDefinitions()
        {
            // Builds a new array on each call: 4.0 and 5.0 both lead to 4.1, and the chain then
            // continues to 4.2 and 6.0. Being an array, the returned list cannot grow.
            return new[]
                       {
                           new UpgradeDefinition("4.0", "4.1", new VersionUpgraderV4_0ToV4_1()),
                           new UpgradeDefinition("5.0", "4.1", new VersionUpgraderV5_0ToV4_1()),
                           new UpgradeDefinition("4.1", "4.2", new VersionUpgraderV4_1ToV4_2()),
                           new UpgradeDefinition("4.2", "6.0", new VersionUpgraderV4_2ToV6_0())
                       };
        }
    }
}
