namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// UpgradeDefinition object
    /// </summary>
    public sealed class UpgradeDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeDefinition"/> class.
        /// </summary>
        /// <param name="fromVersion">Input database version from which to upgrade </param>
        /// <param name="version">Resultant database version after upgrade </param>
        /// <param name="upgrader">IVersionUpgrader implementation</param>
        public UpgradeDefinition(string fromVersion, string version, IVersionUpgrader upgrader)
        {
            // Versions are kept as given. DbUpgradeManager matches them by exact string.
            FromVersion = fromVersion;
            ToVersion = version;
            Upgrader = upgrader;

        }

        /// <summary>
        /// Gets the input database version from which to upgrade
        /// </summary>
        public string FromVersion { get; private set; }

        /// <summary>
        /// Gets the resultant database version after upgrade
        /// </summary>
        public string ToVersion { get; private set; }

        /// <summary>
        /// Gets the IVersionUpgrader object
        /// </summary>
        public IVersionUpgrader Upgrader { get; private set; }
    }
}
