/*
 * Checks a connected instrument's configuration against the installed product portfolio. It finds
 * the portfolio entry for the instrument's model and release version, then looks up that entry's
 * development-model details and reports how the instrument's version and checksums differ.
 * GetInstrumentConflictDetails produces the details object. GetInstrumentConflictInfo turns those
 * details into a side-specific text message.
 */
using Syrora.AudiologyService;
// using Syrora.AudiologyService.AudioCalcContracts;
using Syrora.AudiologyService.RestoreSettingsService;
using Syrora.MpConfig;
using System;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    [Export(typeof(IDevelopmentModelSelectionEngine), IsSingleton = true)]
    public class DevelopmentModelSelectionEngineImplementation : IDevelopmentModelSelectionEngine
    {
        /// <summary>
        /// Source of the available portfolio and of the development-model details for each
        /// portfolio entry.
        /// </summary>
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        internal DevelopmentModelSelectionEngineImplementation(IQueryHipcModel hipcModel)
        {
            this.hipcModel = hipcModel;
        }

        public DevelopmentModelConflictDetails GetInstrumentConflictDetails(HipcConfiguration hipcConfiguration)
        {
            // These defaults are what callers get when no portfolio entry matches: not a
            // development model, conflict type Other.
            var details = new DevelopmentModelConflictDetails { IsDevelopmentModel = false, ConflictType = DevelopmentModelConflictType.Other };
            // The model must match exactly and the version only on major and minor, so an
            // instrument at 2.3.7 matches a portfolio entry at 2.3.5. SingleOrDefault throws if
            // more than one entry matches.
            var portfolioVersion = hipcModel.GetAvailablePortfolio()
                .SingleOrDefault(vm =>
                    vm.InternalInstrumentModel == hipcConfiguration.ProductModel() &&
                    MajorMinorEquals(vm.ReleasePackageVersion, hipcConfiguration.ReleasePackageVersion()));

            if (portfolioVersion == null)
                return details;

            var devModelInfo = hipcModel.GetDevelopmentModelDetails(portfolioVersion);
            details.InternalInstrumentModel = portfolioVersion.InternalInstrumentModel;
            details.IsDevelopmentModel = devModelInfo.IsDevelopmentModel;
            details.AvailableReleasePackageVersion = portfolioVersion.ReleasePackageVersion;
            details.AvailableConfigurationPackageChecksum = devModelInfo.ConfigurationPackageChecksum;
            details.AvailableESPlatformChecksum = devModelInfo.ESPlatformChecksum;
            details.InstrumentReleasePackageVersion = hipcConfiguration.ReleasePackageVersionFull();
            details.InstrumentConfigurationPackageChecksum = hipcConfiguration.ConfigurationPackageChecksum();
            details.InstrumentESPlatformChecksum = hipcConfiguration.ESPlatformChecksum();

            // The conflict type is refined only for development models. Otherwise it stays Other
            // even when versions differ.
            if (devModelInfo.IsDevelopmentModel)
            {
                // The version check comes first and also compares the build number. In the
                // example, 2.3.7 against 2.3.5 gives DevelopmentModelVersionUpgrade, and the
                // checksums are then not examined.
                if (!MajorMinorBuildEquals(details.InstrumentReleasePackageVersion, details.AvailableReleasePackageVersion))
                    details.ConflictType = DevelopmentModelConflictType.DevelopmentModelVersionUpgrade;
                else if (devModelInfo.ConfigurationPackageChecksum.HasValue &&
                    devModelInfo.ESPlatformChecksum.HasValue &&
                    (devModelInfo.ConfigurationPackageChecksum != details.InstrumentConfigurationPackageChecksum ||
                    devModelInfo.ESPlatformChecksum != details.InstrumentESPlatformChecksum))
                {
                    // The checksum toggle is reported only when both available checksums are known
                    // and at least one differs from the instrument's value.
                    details.ConflictType = DevelopmentModelConflictType.DevelopmentModelVersionToggle;
                }
            }

            return details;
        }

        /// <summary>
        /// Returns null when the side or the details are missing. Otherwise it returns a multi-line
        /// message with [br/] line markers for the two development-model conflict types, and an
        /// empty string for all other types.
        /// </summary>
        public string GetInstrumentConflictInfo(string side, DevelopmentModelConflictDetails details)
        {
            if (side == null || details == null)
                return null;

            switch (details.ConflictType)
            {
                case DevelopmentModelConflictType.DevelopmentModelVersionUpgrade:
                    return $"HI on {side.ToLower()} side has an incompatible release package version (probably from a different IP release).[br/]" +
                        $"HI version: {details.InstrumentReleasePackageVersion}[br/]" +
                        $"Supported version: {details.AvailableReleasePackageVersion}[br/]";
                case DevelopmentModelConflictType.DevelopmentModelVersionToggle:
                    return $"HI on {side.ToLower()} side has incompatible checksum values.[br/]" +
                         $"HI checksums: {details.InstrumentConfigurationPackageChecksum} (CP), {details.InstrumentESPlatformChecksum} (ESP)[br/]" +
                         $"Supported checksums: {details.AvailableConfigurationPackageChecksum} (CP), {details.AvailableESPlatformChecksum} (ESP)[br/]";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A null on either side counts as not equal, so a missing version always differs.
        /// </summary>
        private static bool MajorMinorBuildEquals(Version a, Version b) =>
            a != null && b != null && a.Major == b.Major && a.Minor == b.Minor && a.Build == b.Build;

        private static bool MajorMinorEquals(Version a, Version b) =>
            a != null && b != null && a.Major == b.Major && a.Minor == b.Minor;
    }
}
