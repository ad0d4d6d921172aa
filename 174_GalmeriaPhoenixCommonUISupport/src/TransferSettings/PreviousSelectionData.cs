using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    /// <summary>
    /// Class containing data about client's hearing instruments compatibility (i.e. whether hearing instrument is considered
    /// compatible when considering release package versions in addition to hardware/model [called below also releaseRuleVersion])
    /// and data about whether client's hearing instrument was in tuning mode or not (perhaps because fitting io failed and instrument
    /// is still in tuning mode).
    /// </summary>
    public class PreviousSelectionData
    {
        /// <summary>
        /// The derived flags are computed once, here, from the values passed in. The set accessor
        /// on the tuning-incompatible flag can later replace it without the others being updated.
        /// </summary>
        public PreviousSelectionData(Sideable<bool> hasDetectedHISystemAtLeastTheSameReleasePackageVersion, Sideable<bool> isDetectedHiSystemCompatibleIgnoringReleasePackage,
            bool isAnyPreviousSelectionInTuning, bool isPreviousSelectionInTuning, bool isNewClientScenario, string previousSessionId)
        {
            HasDetectedHiSystemAtLeastTheSameReleasePackageVersion = hasDetectedHISystemAtLeastTheSameReleasePackageVersion;
            IsDetectedHISystemCompatibleIgnoringReleasePackage = isDetectedHiSystemCompatibleIgnoringReleasePackage;
            IsAnyPreviousSelectionInTuning = isAnyPreviousSelectionInTuning;
            IsPreviousSelectionInTuning = isPreviousSelectionInTuning;
            IsNewClientScenario = isNewClientScenario;
            PreviousSessionId = previousSessionId;

            IsDetectedHISystemCompatibleConsideringReleasePackage = new Sideable<bool>();
            IsDetectedHISystemIncompatibleConsideringReleasePackageAndPreviousSelectionInTuningMode = new Sideable<bool>();

            // Each side is evaluated on its own; StrictSide limits the loop to exactly left and
            // right.
            foreach (var side in new StrictSide[] { StrictSide.Left, StrictSide.Right })
            {
                // A side counts as compatible with the release package considered only if it is
                // compatible ignoring the package and its package version is at least the previous
                // one. For example, true and false gives false.
                IsDetectedHISystemCompatibleConsideringReleasePackage.Assign(side, IsDetectedHISystemCompatibleIgnoringReleasePackage.Value(side) && HasDetectedHiSystemAtLeastTheSameReleasePackageVersion.Value(side));
                // Set only when the previous selection was in tuning; otherwise it is false on
                // both sides whatever the compatibility.
                IsDetectedHISystemIncompatibleConsideringReleasePackageAndPreviousSelectionInTuningMode.Assign(side, isPreviousSelectionInTuning && !IsDetectedHISystemCompatibleConsideringReleasePackage.Value(side));
            }

            // Requires both sides to be compatible, unlike the per-side flag above. With one side
            // false the result is false even in tuning mode.
            IsDetectedHISystemCompatibleConsideringReleasePackageAndPreviousSelectionInTuningMode = isPreviousSelectionInTuning && IsDetectedHISystemCompatibleConsideringReleasePackage.Left && IsDetectedHISystemCompatibleConsideringReleasePackage.Right;
        }

        /// <summary>
        /// Whether hearing instrument has at least the same release package version as the one in the previous selection.
        /// Null means that no hearing instrument was detected. Has no meaning for new client scenario (which can be detected via <see cref="IsNewClientScenario"/>).
        /// </summary>
        public Sideable<bool> HasDetectedHiSystemAtLeastTheSameReleasePackageVersion { get; }

        /// <summary>
        /// Whether hearing instrument is considered compatible even when considering detected release package version to be different than the one in previous selection.
        /// <para/>
        /// Note: hearing instrument is said to be compatible considering release package if not only it is compatible as measured by release rule versions
        /// (see <see cref="IsDetectedHISystemCompatibleIgnoringReleasePackage"/> and different release package doesn't prevent fitting io (see <see cref="HasDetectedHiSystemAtLeastTheSameReleasePackageVersion"/>)
        /// <para/>
        /// (Previous: Is hearing instrument compatible when considering release package in addition to hardware/model).
        /// Has no meaning for new client scenario (which can be detected via <see cref="IsNewClientScenario"/>).
        /// </summary>
        public Sideable<bool> IsDetectedHISystemCompatibleConsideringReleasePackage { get; }

        /// <summary>
        /// Whether hearing instrument is considered compatible even when considering detected release package version to be different than the one in previous selection.
        /// <para/>
        /// Note: hearing instrument is said to be compatible ignoring release package if it is compatible as measured by release rule versions
        /// (see IsDetectedHISystemCompatibleIgnoringReleasePackage)
        /// <para/>
        /// (Previous: Is hearing instrument compatible when ignoring release package, just taking hardware/model into account).
        /// Has no meaning for new client scenario (which can be detected via <see cref="IsNewClientScenario"/>).
        /// </summary>
        public Sideable<bool> IsDetectedHISystemCompatibleIgnoringReleasePackage { get; }

        /// <summary>
        /// If a hearing instrument isn't compatible with previous selection while was in tuning mode (if prevSelection is due to failed fitting IO) one is allowed to select "Keep remote
        /// fitting selection" even if the instrument isn't compatible with the remote fitting data.
        /// </summary>
        public Sideable<bool> IsDetectedHISystemIncompatibleConsideringReleasePackageAndPreviousSelectionInTuningMode { get; set; }

        /// <summary>
        /// True if client in question has any previous selection which is in tuning mode (i.e. which is still waiting for IO).
        /// </summary>
        public bool IsAnyPreviousSelectionInTuning { get; }

        /// <summary>
        /// True if client in question has a previous selection which is in tuning mode (i.e. which is still waiting for IO).
        /// </summary>
        public bool IsPreviousSelectionInTuning { get; }

        /// <summary>
        /// True if previous selection is compatible with instrument even when considering release package versions and if client's previous selection was in tuning mode (waiting for IO) -> in such
        /// scenario one is allowed to select "Keep remote fitting selection" and change from tuning mode instrument to instrument with a desired hardware/model (despite requirement to not change
        /// hardware/model within the same selection) since detected instrument is already matching desired hardware/model (and the only problem was in previous failed fitting IO which wouldn't be
        /// applicable to new target instrument since they may use entirely different firmware versions.
        /// </summary>
        public bool IsDetectedHISystemCompatibleConsideringReleasePackageAndPreviousSelectionInTuningMode { get; }

        /// <summary>
        /// True if client in question doesn't have any previous selection.
        /// </summary>
        public bool IsNewClientScenario { get; }

        /// <summary>
        /// Session id of previous selection (which is in tuning mode) or null if client in question doesn't have a previous selection.
        /// </summary>
        public string PreviousSessionId { get; }
    }
}
