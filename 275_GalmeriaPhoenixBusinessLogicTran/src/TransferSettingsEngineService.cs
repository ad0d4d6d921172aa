/*
 * Moves fitting settings from a source session into a target session and reports which settings
 * would move. TransferSettings rebuilds the target in a fixed order. It keeps the target's CROS
 * state across a fresh prescription of programs and system, using the source's master-program
 * rationale. It then runs general-scope transformers and rebuilds the user programs from a
 * source-to-target program map, running program-scope transformers and remapping autophone state.
 * It finishes with the volume control button transformer. The query methods read the same
 * transformers and trimmer locators but never call Transfer, so the target is left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
// using Galmeria.Phoenix.BusinessLogic.Serialization.TransferSettings;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Preservers;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every call; its fields hold only injected
    /// collaborators and no per-call state.
    /// </summary>
    [Export(typeof(ITransferSettingsEngine), IsSingleton = true)]
    public class TransferSettingsEngineService : ITransferSettingsEngine
    {
        private readonly IPrescriptionEngine prescriptionEngine;
        private readonly IProgramEngine programEngine;
        /// <summary>
        /// Wrapped in Lazy, so the provider is only resolved on the first .Value access inside a
        /// method that needs transformers.
        /// </summary>
        private readonly Lazy<ITransformerProvider> transformerProvider;
        private readonly IAutophoneTransformer autophoneTransformer;
        private readonly IAutophonePreserver autophonePreserver;
        private readonly IAdaptationStepTransformer adaptationStepTransformer;
        private readonly IRationaleTransformer rationaleTransformer;
        private readonly IRationaleAvailabilityChecker rationaleAvailabilityChecker;
        private readonly ICrosPreserver crosPreserver;
        private readonly ISessionTrimmerComparer sessionTrimmerComparer;
        private readonly IProgramTransferMapper programTransferMapper;

        [ImportingConstructor]
        public TransferSettingsEngineService(
            IPrescriptionEngine prescriptionEngine,
            IProgramEngine programEngine,
            IAutophoneTransformer autophoneTransformer,
            IAutophonePreserver autophonePreserver,
            ICrosPreserver crosPreserver,
            Lazy<ITransformerProvider> transformerProvider,
            IAdaptationStepTransformer adaptationStepTransformer,
            ISessionTrimmerComparer sessionTrimmerComparer,
            IRationaleTransformer rationaleTransformer,
            IRationaleAvailabilityChecker rationaleAvailabilityChecker,
            IProgramTransferMapper programTransferMapper)
        {
            this.prescriptionEngine = prescriptionEngine;
            this.programEngine = programEngine;
            this.autophoneTransformer = autophoneTransformer;
            this.autophonePreserver = autophonePreserver;
            this.transformerProvider = transformerProvider;
            this.adaptationStepTransformer = adaptationStepTransformer;
            this.rationaleTransformer = rationaleTransformer;
            this.rationaleAvailabilityChecker = rationaleAvailabilityChecker;
            this.sessionTrimmerComparer = sessionTrimmerComparer;
            this.programTransferMapper = programTransferMapper;
            this.crosPreserver = crosPreserver;
        }

        /// <summary>
        /// The step order matters: prescribing replaces the target's programs and system
        /// configuration, so the CROS state must be captured before it and reapplied after it.
        /// Program transfer deletes and re-adds user programs, so the content-dependent step runs
        /// last, once the final programs exist.
        /// </summary>
        public void TransferSettings(SessionData sourceSessionData, SessionData targetSessionData, StrictSide? crosTransmitterSelectionSide,
            string[] configurationFileNames)
        {
            if (sourceSessionData == null) throw new ArgumentNullException("sourceSessionData");
            if (targetSessionData == null) throw new ArgumentNullException("targetSessionData");

            // Captured now because the two prescribe calls below overwrite the data that holds it.
            Sideable<CrosMasterSwitchState> preservedCrosState = crosPreserver.PreserveState(targetSessionData, crosTransmitterSelectionSide);

            // The target's programs are prescribed with the source's master-program rationale, so
            // the target starts from the same rationale before any settings are copied.
            PrescribePrograms(targetSessionData, GetP1Rationale(sourceSessionData));

            PrescribeSystem(targetSessionData);

            // Reapplied only after both prescriptions, so the freshly prescribed values do not
            // replace the preserved CROS switch state.
            crosPreserver.ApplyPreservedState(targetSessionData, preservedCrosState);

            TransferSettingsInGeneralScope(sourceSessionData, targetSessionData, configurationFileNames);

            TransferPrograms(sourceSessionData, targetSessionData, configurationFileNames);
            // Runs after TransferPrograms so the volume control button transformer sees the
            // rebuilt program list.
            TransferProgramsContentDependentSettings(sourceSessionData, targetSessionData, configurationFileNames);
        }

        /// <summary>
        /// Builds a report and does not change either session. The result has one entry per
        /// transformer, followed by entries for matching read-only trimmer locators and then for
        /// matching read-only matrix locators.
        /// </summary>
        public TransferSettingsResult GetTransferredSettings(SessionData sourceSessionData, SessionData targetSessionData, string[] configurationFileNames)
        {
            if (sourceSessionData == null) throw new ArgumentNullException("sourceSessionData");
            if (targetSessionData == null) throw new ArgumentNullException("targetSessionData");

            IList<ITransformer> transformers = transformerProvider.Value.GetAllTransformers(configurationFileNames);

            var programTransferMap = programTransferMapper.GetProgramSpecificSettingsTransferMap(sourceSessionData, targetSessionData);
            
            // Select is lazy: GetTransferResult is not called here but only when ToArray runs at
            // the return.
            var transferredSettings = transformers.Select(transformer => transformer.GetTransferResult(sourceSessionData, targetSessionData, programTransferMap));

            // Read-only locators get a synthetic name, so a locator with Unit "A" and Name "B" is
            // reported as "ReadOnly.A.B" with its ToString() as the single value.
            var transferredNonTransformerSettings = sessionTrimmerComparer.ExtractMatchingReadonlyTrimmerLocators(sourceSessionData, targetSessionData, programTransferMap)
                                                                          .Select(x => SingleFeatureTransferResult.CreateSingleFeatureTransferResult($"ReadOnly.{x.Unit}.{x.Name}", new[] { x.ToString() }));

            // Matrix locators use the "MatrixReadOnly." prefix, which keeps them apart from plain
            // read-only entries that share a unit and name.
            var transferredNonTransformerMatrixSettings = sessionTrimmerComparer.ExtractMatchingReadonlyTransferRelevantMatrixTrimmerLocators(sourceSessionData, targetSessionData, programTransferMap)
                                                                                .Select(x => SingleFeatureTransferResult.CreateSingleFeatureTransferResult($"MatrixReadOnly.{x.Unit}.{x.Name}", new[] { x.ToString() }));

            transferredNonTransformerSettings = transferredNonTransformerSettings.Concat(transferredNonTransformerMatrixSettings);

            return new TransferSettingsResult(transferredSettings.Concat(transferredNonTransformerSettings).ToArray());
        }

        /// <summary>
        /// Only the source session is inspected. A transformer is listed unless it reports
        /// NotPossible, so any other possibility value counts as possibly transferred. Only its
        /// name is returned.
        /// </summary>
        public IList<Setting> GetPossiblyTransferredSettings(SessionData sourceSession, string[] configurationFileNames)
        {
            if (sourceSession == null) throw new ArgumentNullException("sourceSession");

            return transformerProvider.Value.GetAllTransformers(configurationFileNames)
                .Where(transformer=> transformer.GetTransferPossibility(sourceSession) != TrimmerTransferPossibility.NotPossible)
                .Select(transformer => new Setting(transformer.Name)).ToList();
        }

        /// <summary>
        /// The four names below are always returned. "AccessoriesPairing" is added only when the
        /// source and target devices differ on some side.
        /// </summary>
        public Setting[] GetNotTransferableSettings(SessionData sourceSessionData, SessionData targetSessionData)
        {
            // True when any source side has a serial number that differs from the target's serial
            // number on the same side. For example, source left "X" and target left "Y" gives
            // true. A null source serial never counts.
            bool IsAccessoriesPairingApplicable()
            {
                Sideable<InstrumentSelectionData> sourceSelection = sourceSessionData.InstrumentSelection;
                Sideable<InstrumentSelectionData> targetSelection = targetSessionData.InstrumentSelection;
                return sourceSessionData.InstrumentSelection.StrictSides().Any(side =>
                        sourceSelection.Value(side).SerialNumber != null &&
                        sourceSelection.Value(side).SerialNumber != targetSelection.Value(side).SerialNumber);
            }

            List<string> names = new List<string> { "FeedbackMeasurements", "InSituMeasurements", "NotAvailableSettings", "NotAccurateSettings" };

            if (IsAccessoriesPairingApplicable())
            {
                names.Add("AccessoriesPairing");
            }

            return names.Select(settingName => new Setting(settingName)).ToArray();
        }

        /// <summary>
        /// The map is computed after user programs are deleted, so it and the Add calls in
        /// CopySlotConfiguration work against a target that holds only prescribed programs.
        /// Autophone state is read from the source, moved onto target program ids, and applied last
        /// so the per-side autophone transfer cannot replace it.
        /// </summary>
        private void TransferPrograms(SessionData sourceSessionData, SessionData targetSessionData, string[] configurationFileNames)
        {
            DeleteAllPossibleUserPrograms(targetSessionData);

            Sideable<AutophoneState> preservedAutophone = autophonePreserver.PreserveState(sourceSessionData);
            ProgramTransferMap programTransferMap = programTransferMapper.GetProgramSpecificSettingsTransferMap(sourceSessionData, targetSessionData);

            CopySlotConfiguration(sourceSessionData, targetSessionData, programTransferMap, configurationFileNames);

            Sideable<AutophoneState> targetAutophoneState = preservedAutophone.Select(state =>
            {
                var targetState = new AutophoneState
                {
                    ProgramId = state.ProgramId != null ? programTransferMap.GetTargetProgramFromSource((ProgramId)state.ProgramId) : null
                };
                // With no target program the balance is cleared to an empty string. For example, a
                // source autophone on an unmapped program ends with ProgramId null and MTBalance
                // "".
                targetState.MTBalance = targetState.ProgramId != null ? state.MTBalance : string.Empty;
                return targetState;
            });

            foreach (StrictSide side in sourceSessionData.InstrumentSelection.StrictSides())
            {
                // Called with NoProgram as both source and target, so it is not tied to a program
                // scope.
                autophoneTransformer.Transfer(sourceSessionData, targetSessionData, side, new ProgramTransferInfo(ProgramId.NoProgram, ProgramId.NoProgram));
            }

            autophonePreserver.ApplyPreservedState(targetSessionData, targetAutophoneState);
        }

        /// <summary>
        /// Only the three user program ids are candidates, and only those present in a side's
        /// ProgramSetups are deleted. Delete takes a slot rather than a side, so a program present
        /// on two sides leads to one Delete call per side.
        /// </summary>
        private void DeleteAllPossibleUserPrograms(SessionData sessionData)
        {
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                var allPossibleUserPrograms = new[]
                {
                    ProgramId.UserProgram,
                    ProgramId.UserProgram2,
                    ProgramId.UserProgram3
                };

                var allPresentUserPrograms = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups
                    .Select(x => x.ProgramId).ToArray();

                foreach (var programId in allPossibleUserPrograms)
                {
                    if (allPresentUserPrograms.Contains(programId))
                    {
                        programEngine.Delete(sessionData, programId.ToProgramSlot());
                    }
                }
            }
        }

        /// <summary>
        /// Slot descriptions are read from the source once and reused for every mapped program.
        /// Each map entry pairs a target program id with its source program and slot configuration.
        /// </summary>
        private void CopySlotConfiguration(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap, string[] configurationFileNames)
        {
            SlotDescription[] sourceSlotDescriptions = programEngine.GetSlotDescriptions(sourceSessionData);

            foreach (var program in programTransferMap.TargetToSourceProgramMap)
            {
                // The master program is not added, only filled with settings; every other mapped
                // program is first added to the target from the source's slot configuration.
                if (program.Key != ProgramId.MasterProgram)
                {
                    programEngine.Add(targetSessionData, program.Value.SlotConfiguration);
                }

                // Settings are transferred only for the sides in that program's slot
                // configuration, not for every side of the session.
                TransferSettingsInternalSideable(program.Value.SlotConfiguration.StrictSides(), program.Value.SourceProgramId, sourceSessionData, sourceSlotDescriptions, program.Key, targetSessionData, configurationFileNames);
            }
        }

        /// <summary>
        /// General-scope transformers run once per target side with a null program scope, meaning
        /// the settings are not tied to any program.
        /// </summary>
        private void TransferSettingsInGeneralScope(SessionData sourceSessionData, SessionData targetSessionData, string[] configurationFileNames)
        {
            IList<ITransformer> generalTransformers = transformerProvider.Value.GetImplicitlyCalledTransformersByScope(TransformerScope.General, configurationFileNames);
            foreach (StrictSide side in targetSessionData.InstrumentSelection.StrictSides())
            {
                foreach (ITransformer transformer in generalTransformers)
                {
                    transformer.Transfer(sourceSessionData, targetSessionData, side, null);
                }
            }
        }

        private void TransferProgramsContentDependentSettings(SessionData sourceSessionData, SessionData targetSessionData, string[] configurationFileNames)
        {
            // SingleOrDefault yields null when no transformer has this name, in which case the
            // loop below does nothing. It throws if two transformers share the name.
            var transformer = transformerProvider?.Value.GetAllTransformers(configurationFileNames)
                ?.SingleOrDefault(x => x.Name == "VolumeControlButtons");

            foreach (StrictSide side in targetSessionData.InstrumentSelection.StrictSides())
            {
                transformer?.Transfer(sourceSessionData, targetSessionData, side, null);
            }
        }

        /// <summary>
        /// The rationale transformer runs before the other program transformers, and the adaptation
        /// step check runs after them, so it has the last word on that setting.
        /// </summary>
        private void TransferSettingsInProgramScope(SessionData sourceSessionData, SessionData targetSessionData,
            StrictSide side, ProgramTransferInfo programScope, string[] configurationFileNames)
        {
            rationaleTransformer.Transfer(sourceSessionData, targetSessionData, side, programScope);
            IList<ITransformer> relevantProgramTransformers =
                transformerProvider.Value.GetImplicitlyCalledTransformersByScope(TransformerScope.Program, configurationFileNames);

            foreach (ITransformer transformer in relevantProgramTransformers)
            {
                transformer.Transfer(sourceSessionData, targetSessionData, side, programScope);
            }

            adaptationStepTransformer.SetAdaptationStepToDefaultIfSourceInAutomaticMode(sourceSessionData, targetSessionData,
                side, programScope);
        }

        /// <summary>
        /// All requested sides are transferred first. Then the source slot description for the
        /// source program, if any, is copied onto the target program's slot.
        /// </summary>
        private void TransferSettingsInternalSideable(IEnumerable<StrictSide> sides, ProgramId sourceProgram, SessionData sourceSessionData,
            SlotDescription[] sourceSlotDescriptions, ProgramId targetProgram, SessionData targetSessionData,
            string[] configurationFileNames)
        {
            ProgramTransferInfo info = new ProgramTransferInfo(sourceProgram, targetProgram);
            foreach (StrictSide side in sides)
            {
                TransferSettingsInProgramScope(sourceSessionData, targetSessionData, side, info, configurationFileNames);
            }

            var slotDescription = sourceSlotDescriptions.FirstOrDefault(sd => sd.SlotId == sourceProgram.ToProgramSlot());
            // A source program without a description leaves the target's slot description as the
            // prescription set it.
            if (slotDescription == null)
            {
                return;
            }

            // The object taken from the source array has its SlotId rewritten to the target slot
            // before being written to the target session.
            slotDescription.SlotId = targetProgram.ToProgramSlot();
            programEngine.SetSlotDescriptions(targetSessionData, new[] {slotDescription});
        }

        /// <summary>
        /// The result replaces the target's whole HISystemConfiguration. With no ClientData, a null
        /// patient is passed to the prescription engine.
        /// </summary>
        private void PrescribeSystem(SessionData sessionData)
        {
            Galmeria.Phoenix.BusinessLogic.SystemProdRegs configuration = prescriptionEngine.PrescribeProdRegs(
                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                sessionData.InstrumentSelection,
                sessionData.HcpPreferences,
                AdaptationStep.Prescribe);
                
            sessionData.HISystemConfiguration = configuration;
        }
        
        /// <summary>
        /// A per-side HIPC configuration is built from each side's instrument key, and one
        /// prescription call covers all sides. Each side's Programs is then replaced by the
        /// prescribed configuration for that side, which drops any program setups already there.
        /// </summary>
        private void PrescribePrograms(SessionData sessionData, string sourceRationale)
        {
            Sideable<HipcConfiguration> hipcConfiguration = new Sideable<HipcConfiguration>();
            Sideable<ProgramConfiguration> programConfiguration;
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                InstrumentSelectionData instrumentSelection = sessionData.InstrumentSelection.Value(side);
                hipcConfiguration.Assign(side, instrumentSelection.InstrumentKey);
            }
            programConfiguration =
                prescriptionEngine.PrescribePrograms(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), sessionData.HcpPreferences, hipcConfiguration, sourceRationale);
            foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
            {
                sessionData.InstrumentSelection.Value(side).Programs = programConfiguration.Value(side);
            }
        }

        /// <summary>
        /// Uses the first entry of the source instrument selection; First throws
        /// InvalidOperationException if the selection is empty. Only that entry's master program
        /// rationale name is returned.
        /// </summary>
        private string GetP1Rationale(SessionData sessionData)
        {
            var instrumentSelectionData = sessionData.InstrumentSelection.AsEnumerable().First();
            return rationaleAvailabilityChecker.GetProgramRationaleName(instrumentSelectionData, ProgramId.MasterProgram);
        }
    }
}
