/*
 * Builds an ordered list of conflict checks for one side of a medium connection, chosen by the
 * connect scenario, and runs them in that order. DiscoverConflicts collects the conflict types of
 * each check that finds something. It returns early after the first such check whose ShouldProceed
 * is false, so the order of the list decides what can be reported.
 */
using System.Collections.Generic;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.GenericSystemDataValues;
// using Galmeria.Phoenix.Core.Utilities;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    class DiscoverDetectionConflicts : ILoggable
    {
        /// <summary>
        /// Set once in the constructor from the scenario. Its order is the order of evaluation.
        /// </summary>
        private readonly IDetectionConflict[] detectionConflicts;
        public ILogging? Logging { get; private set; }

        internal DiscoverDetectionConflicts(
            MediumConnectionSession mediumConnection,
            SessionData sessionData,
            StrictSide side,
            ConnectScenario connectScenario,
            IQueryHipcModel queryHipcModel,
            IQueryVariabilityModel variabilityModel,
            ILogging? logging = default)
        {
            // The instrument for the requested side may be null, and each check decides how a
            // missing instrument counts. FactorySettingsConflict sees no conflict in that case,
            // while DifferentSettingsConflict sees one.
            var detectedInstruments = Utils.GetDetectedInstruments(mediumConnection);
            var phoenixInstrument = detectedInstruments.Value(side);
            this.Logging = logging;

           
            switch (connectScenario)
            {
                // This list runs twenty-three checks. Besides the ones named in the comment below,
                // FaultySmartSpeakerConflict, FactorySettingsConflict and
                // DifferentSettingsConflict also stop the run. For example, a faulty smart speaker
                // hides the side, fitting and acoustics checks that follow it.
                case ConnectScenario.Connect:
                case ConnectScenario.ConnectToSelected:
                    // Connect, to the detected or the selected instruments, runs the full list. A stopping conflict hides everything after it.
                    // FirmwareUpgradeInProgress comes before the version checks, and
                    // FactorySettings comes before the per-fitting checks.
                    this.detectionConflicts = new IDetectionConflict[]
                    {
                        new InstrumentRecognizableConflict(phoenixInstrument),
                        new RemoteAssistanceConflict(mediumConnection, side, phoenixInstrument, variabilityModel, logging),
                        new SameInstrumentTypeConflict(sessionData, phoenixInstrument, side),
                        new InstrumentsCompatibleWithSelectionConflict(sessionData, detectedInstruments),
                        new OtherSideMissingConflict(sessionData,detectedInstruments, side),
                        new OutdatedMinimumFittingSoftwareVersionConflict(sessionData, phoenixInstrument),
                        new OutdatedFittingSoftwareConflict(sessionData, mediumConnection, phoenixInstrument, queryHipcModel, logging),
                        new FirmwareUpgradeInProgressConflict(phoenixInstrument),
                        new OutdatedSettingsVersionConflict(sessionData, mediumConnection, phoenixInstrument),
                        new DifferentReleasePackageVersionConflict(sessionData, mediumConnection,phoenixInstrument),
                        new DifferentSerialNumberConflict(sessionData, phoenixInstrument, side, logging),
                        new MissingSmartSpeakerConflict(phoenixInstrument),
                        new FaultySmartSpeakerConflict(phoenixInstrument),
                        new InstrumentPortDifferentThanSmartSpeakerSideConflict(mediumConnection, phoenixInstrument),
                        new SmartSpeakerFittingLevelMisalignmentConflict(sessionData, phoenixInstrument, side),
                        new FactorySettingsConflict(phoenixInstrument, side),
                        new InTechnicalStateConflict(phoenixInstrument),
                        new IncompleteFittingConflict(phoenixInstrument, side),
                        new WrongSideConflict(phoenixInstrument, side),
                        new PinCodeRequiredConflict(sessionData, phoenixInstrument, side),
                        new DifferentAcousticsConflict(sessionData, phoenixInstrument, side),
                        new DifferentSpeakerConflict(sessionData, phoenixInstrument, side),
                        new DifferentSettingsConflict(sessionData, mediumConnection, phoenixInstrument, side)
                    };
                    break;
                // First-time connect runs ten checks and checks the serial number earlier. Among
                // others, it leaves out the checks for software versions, settings version,
                // firmware upgrade, technical state, pin code, wrong side, acoustics, speaker and
                // fitting id, and it ends with FactorySettingsConflict. FaultySmartSpeakerConflict
                // stops the run, so a faulty speaker hides the release package, other side and
                // factory checks after it.
                case ConnectScenario.FirstTimeConnect:
                    this.detectionConflicts = new IDetectionConflict[]
                    {
                        new InstrumentRecognizableConflict(phoenixInstrument),
                        new RemoteAssistanceConflict(mediumConnection,side, phoenixInstrument, variabilityModel, logging),
                        new SameInstrumentTypeConflict(sessionData, phoenixInstrument, side),
                        new DifferentSerialNumberConflict(sessionData, phoenixInstrument, side, logging),
                        new InstrumentsCompatibleWithSelectionConflict(sessionData, detectedInstruments),
                        new MissingSmartSpeakerConflict(phoenixInstrument),
                        new FaultySmartSpeakerConflict(phoenixInstrument),
                        new DifferentReleasePackageVersionConflict(sessionData, mediumConnection, phoenixInstrument),
                        new OtherSideMissingConflict(sessionData, detectedInstruments, side),
                        new FactorySettingsConflict(phoenixInstrument, side),
                    };
                    break;

                default:
                    // Any other scenario throws ArgumentOutOfRangeException, which reaches the
                    // caller of CompareDeviceData.
                    throw new System.ArgumentOutOfRangeException($"Unsupported {nameof(ConnectScenario)}: {connectScenario}");
            }
        }

        /// <summary>
        /// Returns the findings in check order, and one check may add several types. Example: a new
        /// instrument with a custom configuration for the other side makes FactorySettingsConflict
        /// add FactorySettingsWhenDoingCustomFitting and then FactorySettings. Because that check
        /// stops the run, the checks from InTechnicalStateConflict onward are never asked.
        /// </summary>
        internal List<ConnectConflictType> DiscoverConflicts()
        {
            var differences = new List<ConnectConflictType>();

            foreach (var detectionConflict in this.detectionConflicts)
            {
                this.Log().Info($"Checking {detectionConflict}.");
                // Conflict types are added only when ConflictExists returns true. Otherwise the
                // out list is ignored, even though several checks fill it either way.
                if (detectionConflict.ConflictExists(out var conflicts))
                {
                    this.Log().Info($"{detectionConflict} found conflict.");
                    differences.AddRange(conflicts);
                    if (!detectionConflict.ShouldProceed)
                    {
                        this.Log().Info($"{detectionConflict} stops others conflicts from being evaluated.");
                        return differences;
                    }
                }
                else
                {
                    this.Log().Info($"{detectionConflict} found nothing.");
                }
            }

            return differences;
        }
    }
}
