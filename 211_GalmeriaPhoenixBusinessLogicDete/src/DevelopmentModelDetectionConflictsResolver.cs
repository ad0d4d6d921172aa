/*
 * Decides whether a detected instrument corresponds to a development model in the available
 * portfolio and, if so, whether it conflicts with it. The instrument's full release version and
 * product model come from its HipcConfiguration. The portfolio is searched for the same model with
 * matching major and minor version, and development-model details for that entry are fetched from
 * the injected model query. When any of these is missing, a default result marks the instrument as
 * not a development model with no conflicts. Otherwise the filled details come back, with a
 * conflict type set only for development models.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
    using Galmeria.Phoenix.Composition;
    using Syrora.MpConfig;

    [Export(typeof(DevelopmentModelDetectionConflictsResolver), IsSingleton = false)]
    public class DevelopmentModelDetectionConflictsResolver
    {
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        public DevelopmentModelDetectionConflictsResolver(IQueryHipcModel hipcModel)
        {
            this.hipcModel = hipcModel;
        }

        public DevelopmentModelConflictDetails ResolveConflictDetails(PhoenixCompleteInstrument instrument)
        {
            // Fallback result for every early exit; its other fields stay at their defaults.
            var invalidDetails = new DevelopmentModelConflictDetails
            {
                IsDevelopmentModel = false, ConflictType = DevelopmentModelConflictType.NoConflicts
            };

            var instrumentVersion = instrument.HipcConfiguration?.ReleasePackageVersionFull();
            var internalInstrumentModel = instrument.HipcConfiguration?.ProductModel();

            if (instrumentVersion == null || string.IsNullOrEmpty(internalInstrumentModel))
            {
                return invalidDetails;
            }

            var availablePortfolio = hipcModel.GetAvailablePortfolio();

            // SingleOrDefault throws InvalidOperationException when more than one portfolio entry
            // matches both the model and the major.minor version.
            var availableVersionedModel = availablePortfolio.SingleOrDefault(vm =>
                vm.InternalInstrumentModel == internalInstrumentModel && MajorMinorEquals(vm.ReleasePackageVersion, instrumentVersion));

            if (availableVersionedModel == null)
            {
                return invalidDetails;
            }

            var developmentModelDetails = hipcModel.GetDevelopmentModelDetails(availableVersionedModel);

            if (developmentModelDetails == null)
            {
                return invalidDetails;
            }

            var details = new DevelopmentModelConflictDetails
            {
                ConflictType = DevelopmentModelConflictType.NoConflicts,
                InternalInstrumentModel = availableVersionedModel.InternalInstrumentModel,
                IsDevelopmentModel = developmentModelDetails.IsDevelopmentModel,
                AvailableReleasePackageVersion = availableVersionedModel.ReleasePackageVersion,
                AvailableConfigurationPackageChecksum = developmentModelDetails.ConfigurationPackageChecksum,
                AvailableESPlatformChecksum = developmentModelDetails.ESPlatformChecksum,
                InstrumentReleasePackageVersion = instrumentVersion,
                InstrumentConfigurationPackageChecksum = instrument.HipcConfiguration?.ConfigurationPackageChecksum(),
                InstrumentESPlatformChecksum = instrument.HipcConfiguration?.ESPlatformChecksum()
            };

            // Non-development models keep NoConflicts. For development models the build is
            // compared first: instrument 2.3.5 against available 2.3.7 passed the 2.3 lookup but
            // gives VersionMismatch here.
            if (developmentModelDetails.IsDevelopmentModel)
            {
                if (!MajorMinorBuildEquals(details.InstrumentReleasePackageVersion,
                    details.AvailableReleasePackageVersion))
                {
                    details.ConflictType = DevelopmentModelConflictType.VersionMismatch;
                }
                else if (developmentModelDetails.ConfigurationPackageChecksum.HasValue
                         && developmentModelDetails.ESPlatformChecksum.HasValue
                         && (details.InstrumentConfigurationPackageChecksum
                             != developmentModelDetails.ConfigurationPackageChecksum
                             || details.InstrumentESPlatformChecksum != developmentModelDetails.ESPlatformChecksum))
                {
                    // Checksums are compared only when both available checksums are known; a
                    // missing instrument checksum then counts as different, since a null nullable
                    // never equals a value.
                    details.ConflictType = DevelopmentModelConflictType.ChecksumsMismatch;
                }
            }

            return details;
        }

        /// <summary>
        /// Either version being null gives false, so a portfolio entry without a release version
        /// never matches.
        /// </summary>
        private static bool MajorMinorEquals(System.Version a, System.Version b)
        {
            return a != null && b != null && a.Major == b.Major && a.Minor == b.Minor;
        }

        /// <summary>
        /// System.Version reports an unspecified build as -1, so 2.3 and 2.3.0 do not match here.
        /// </summary>
        private static bool MajorMinorBuildEquals(System.Version a, System.Version b)
        {
            return a != null && b != null && a.Major == b.Major && a.Minor == b.Minor && a.Build == b.Build;
        }
    }
}
