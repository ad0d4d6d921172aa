namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Keys used to store spoken notification package information as temporary data.
    /// </summary>
    public static class SpokenNotificationPackageInfoTemporaryDataConstants
    {
        /// <summary>
        /// Key of the spoken notification packages.
        /// </summary>
        public const string PackageInfoTemporaryDataKey = "SpokenNotificationPackages";

        /// <summary>
        /// Key of the spoken notification packages used during a firmware upgrade.
        /// </summary>
        public const string PackageInfoTemporaryDataFwUpgradeKey = "SpokenNotificationPackagesFirmwareUpgrade";
    }
}
