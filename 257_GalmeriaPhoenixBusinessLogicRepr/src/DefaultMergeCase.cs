using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Matrix;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using GalmeriaBl = Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    /// <summary>
    /// Default implementation of IMergeCase.
    ///
    /// This implementation is used to merge prodreg data in any case.
    ///
    /// There three different intent classifications of prodreg data that are handled:
    /// 1. Static
    /// 2. Calculated
    /// 3. User-settable
    ///
    /// Static prodreg data is resolved through the transfer specifications in
    /// TransferGeneralUnits.xml and TransferProgramUnits.xml.
    ///
    /// Calculated prodreg data is resolved by calculation with self or with relevant helpers.
    ///
    /// In this implementation user-settable prodreg data is to be retained from the previous fitting.
    /// For general user-settable prodreg data the retainment is acheived via the transfer specifications
    /// in TransferGeneralUnits.xml.
    ///
    /// For user-settable program specific prodreg data (user-settable when current program) the
    /// retainment is acheived by reapplying the old trimmer value via the trimmer engine.
    /// </summary>
    internal class DefaultMergeCase
    {

        /// <summary>
        /// Cached once per type so each merge does not call Enum.GetValues again. Every merge
        /// starts from the full list and removes ExcludeGeneral from it.
        /// </summary>
        protected static readonly RetainGeneral[] AllRetainGeneralValues =
            (RetainGeneral[]) Enum.GetValues(typeof(RetainGeneral));

        protected static readonly RetainProgram[] AllRetainProgramValues =
            (RetainProgram[]) Enum.GetValues(typeof(RetainProgram));

        /// <summary>
        /// The transfer specifications are read from XML on first use only and then shared by all
        /// instances. The default Lazy mode runs the loader once, even when several threads reach
        /// it together.
        /// </summary>
        private static Lazy<TransferUnits> GeneralUnits { get; } = new Lazy<TransferUnits>(() => TransferDeserializer.Deserialize("TransferGeneralUnits.xml"));
        private static Lazy<TransferUnits> ProgramUnits { get; } = new Lazy<TransferUnits>(() => TransferDeserializer.Deserialize("TransferProgramUnits.xml"));

        /// <summary>
        /// Options decide whether tinnitus and frequency lowering are prescribed again or kept from
        /// the earlier fitting.
        /// </summary>
        protected readonly ReprescriptionOptions options;
        protected readonly ITrimmerEngine trimmerEngine;
        private readonly ITinnitusTemporaryDataHandler tinnitusTemporaryDataHandler;
        protected readonly ITinnitusEngine tinnitusEngine;
        protected readonly IQueryVariabilityModel queryVariabilityModel;

        protected ILogging LoggingService { get; }

        /// <summary>
        /// Merge cause that has created this instance
        /// </summary>
        protected ReprescriptionCause ReprescriptionCause { get; }
        /// <summary>
        /// General retainment settings to exclude. Should always be set by the derrived classes through the constructor.
        /// </summary>
        internal virtual RetainGeneral[] ExcludeGeneral { get; } = Array.Empty<RetainGeneral>();

        /// <summary>
        /// Program retainment settings to exclude. Should always be set by the derrived classes through the constructor.
        /// </summary>
        internal virtual RetainProgram[] ExcludeProgram { get; } = Array.Empty<RetainProgram>();

        /// <summary>
        /// When utilities is null, the logging service and the engines stay null. Logging tolerates
        /// this. Any path that reaches a trimmer or tinnitus call needs them set.
        /// </summary>
        public DefaultMergeCase(ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options)
        {
            ReprescriptionCause = represcriptionCause;
            if (utilities != null)
            {
                LoggingService = utilities.LoggingService;
                trimmerEngine = utilities.TrimmerEngine;
                tinnitusTemporaryDataHandler = utilities.TemporaryDataHandler;
                tinnitusEngine = utilities.TinnitusEngine;
                queryVariabilityModel = utilities.QueryVariabilityModel;
            }

            this.options = options;
        }

        public DefaultMergeCase(RetainGeneral[] excludeGeneral, RetainProgram[] excludeProgram, ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options) :
            this(represcriptionCause, utilities, options)
        {
            // A null exclusion list means nothing is excluded, so every retain value is applied.
            ExcludeGeneral = excludeGeneral ?? Array.Empty<RetainGeneral>();
            ExcludeProgram = excludeProgram ?? Array.Empty<RetainProgram>();
        }

        /// <summary>
        /// Allows derived classes to adjust the program information before the programs are transferred.
        /// </summary>
        protected virtual ISideProgramInfo AdjustPrograms(ISideProgramInfo programInfo)
        {
            return programInfo;
        }

        /// <summary>
        /// Transfer general prodreg data
        /// </summary>
        /// <param name="represcriptionCause">The <see cref="ReprescriptionCause"/> that caused this instance to be active</param>
        /// <param name="fittedGeneralUnits">
        /// The <see cref="ProdRegsUnit"/> collection to transfer data from (retain)
        /// </param>
        /// <param name="prescribedGeneralUnits"> The <see cref="ProdRegsUnit"/> items to transfer data to</param>
        /// <param name="sessionData">
        /// Contains additional data to be used in the <see cref="DefaultMergeCase"/>
        /// </param>
        /// <param name="side"> The ear side in which the represcribing takes place</param>
        /// <returns>
        /// Returns a tuple with:
        /// The merged ProgramProdRegs collection as an IEnumerable&lt ProdRegsUnit&gt and an IEnumerable of <see cref="TransferLog"/>, which may be empty, but never <c> null </c>
        /// </returns>
        protected virtual (IEnumerable<ProdRegsUnit> ProdRegsUnit, IEnumerable<TransferLog> Logs) TransferGeneralProdRegs(ReprescriptionCause represcriptionCause, IReadOnlyList<ProdRegsUnit> fittedGeneralUnits,
                                                                                                      IReadOnlyList<ProdRegsUnit> prescribedGeneralUnits, ISessionDataWrapper sessionData, StrictSide side)
        {
            return TransferGeneralFromRetainList(represcriptionCause, sessionData, fittedGeneralUnits, prescribedGeneralUnits);
        }

        /// <summary>
        /// Transfer relevant prodreg data for a specific program
        /// </summary>
        /// <param name="fittedProdRegs">
        /// The <see cref="HIProdRegs"/> to transfer data from (retain)
        /// </param>
        /// <param name="prescribedProdRegs"> The <see cref="HIProdRegs"/> to transfer data to</param>
        /// <param name="sessionData">
        /// Contains additional data to be used in the <see cref="DefaultMergeCase"/>
        /// </param>
        /// <param name="programInfo">
        /// Contains information about the selected programs.
        /// </param>
        /// <param name="side">The ear side in which the represcribing takes place</param>
        /// <param name="programId"> The program id the transfer applies to</param>
        /// <returns>
        /// Returns a tuple with: The merged ProgramProdRegs collection as an IEnumerable&lt ProdRegsUnit&gt and an IEnumerable of <see cref="TransferLog"/>, which may be empty, but never <c> null </c>
        /// </returns>
        protected virtual (IEnumerable<ProdRegsUnit> ProdRegsUnit, IEnumerable<TransferLog> Logs) TransferProgramProdRegs(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData,
                                                                                                      ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
        {
            return TransferProgramFromRetainList(sessionData, fittedProdRegs, prescribedProdRegs, programInfo, side, programId);
        }

        /// <summary>
        /// Additional represcribing in the general section
        /// </summary>
        /// <param name="fittedProdRegs">
        /// A list of <see cref="ProdRegsUnit"/> with values that were fitted in the original fitting session
        /// </param>
        /// <param name="prescribedProdRegs"> A list of <see cref="ProdRegsUnit"/> with prescribed values</param>
        /// <param name="sessionData">
        /// Contains additional data to be used in the <see cref="DefaultMergeCase"/>
        /// </param>
        /// <param name="programInfo">
        /// Contains information about the selected programs.
        /// </param>
        /// <param name="side">The ear side in which the represcribing takes place</param>
        /// <returns> Returns a bool indicating if the merging succeded or not </returns>
        protected virtual bool PostProcessGeneral(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side)
        {
            return PostProcessGeneralFromRetainList(sessionData, programInfo, side);
        }

        /// <summary>
        /// Additional represcribing in each program
        /// </summary>
        /// <param name="sessionData">
        /// Contains additional data to be used in the <see cref="DefaultMergeCase"/>
        /// </param>
        /// <param name="programInfo">
        /// Contains information about the selected programs.
        /// </param>
        /// <param name="side">The ear side in which the fitting slot ( fitted/prescribed ) is located</param>
        /// <param name="programId">The program index that should be investigated</param>
        /// <returns> Returns a bool indicating if the merging succeded or not </returns>
        protected virtual bool PostProcessProgram(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
        {
            return PostProcessProgramFromRetainList(sessionData, side, programId);
        }

        internal MergeCaseResult Merge(ReprescriptionCause represcriptionCause, HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo,
                                       StrictSide side)
        {
            var transferErrorsLogged = true;
            // The general units must be merged and written back before the program transfer. The
            // program step and the general post-processing then work on the merged general data.
            var (mergedGeneralProdRegs, generalProdRegsTransferHeaderLogs) = TransferGeneralProdRegs(represcriptionCause, fittedProdRegs.GeneralUnits, prescribedProdRegs.GeneralUnits, sessionData, side);
            prescribedProdRegs.GeneralUnits = mergedGeneralProdRegs.ToArray();

            // The program list comes from the prescribed data, so a program present only in the
            // earlier fitting is never visited.
            var programsToExecute = prescribedProdRegs.ProgramUnits.Select(pu => pu.ProgramId).ToArray();

            // Derived classes can change the selection status here. Every later step reads the
            // adjusted info, so this call has to stay before the program transfer.
            programInfo = AdjustPrograms(programInfo);

            var programProdRegsTransferLogs = TransferProgramProdRegs(fittedProdRegs, prescribedProdRegs, sessionData, programInfo, side, programsToExecute);

            // A failure here is logged and remembered, but the merge carries on. The overall
            // result becomes Failed only at the end.
            if (!PostProcessGeneral(fittedProdRegs, prescribedProdRegs, sessionData, programInfo, side))
            {
                LogWarn($"Merge error, PostProcessGeneral failed. {nameof(ReprescriptionCause)}: {ReprescriptionCause}.");
                transferErrorsLogged = false;
            }

            transferErrorsLogged = PostProcessProgramProdRegs(sessionData, programInfo, side, transferErrorsLogged, programsToExecute);

            // Excluding AdaptationManager drops the record of completed automatic adaptation. This
            // runs before the skip check, so it also applies when represcription is skipped.
            if (ExcludeGeneral.Contains(RetainGeneral.AdaptationManager))
            {
                var sideInstrumentSelectionData = sessionData.InstrumentSelectionData.Value(side);
                sideInstrumentSelectionData.CompletedAutomaticAdaptation = null;
            }

            // A skipped result returns before the tinnitus clearing, the autophone validation and
            // the transfer log. Post-processing failures already recorded do not turn it into
            // Failed.
            if (SkipReprescription())
            {
                return MergeCaseResult.Skipped;
            }

            // Remove tinnitus prescription vector from temporary data so that a new one is calculated
            if (sessionData.InstrumentSupportsTinnitus && options.ReprescribeTinnitus && !ExcludeProgram.Contains(RetainProgram.Tinnitus))
            {
                foreach (var programId in programsToExecute)
                {
                    if (programInfo.SelectionStatus(programId) == ProgramSelection.Selected)
                        tinnitusTemporaryDataHandler.Clear(sessionData.TemporaryData, programId, side);
                }
            }

            // Runs after all transfers, so the autophone assignment is checked against the final
            // program layout.
            ValidateAssignedAutophoneProgram(sessionData, side);

            // The log text is only built when info logging is on. A null logging service skips it.
            if (LoggingService?.IsInfoEnabled == true)
            {
                var logLines = generalProdRegsTransferHeaderLogs.Concat(programProdRegsTransferLogs);
                var logString = new StringBuilder();

                logString.AppendLine(string.Empty);
                logString.AppendLine($"Represcribe for side: {side}");
                logLines.ForEach(t => logString.AppendLine(t.ToString()));

                LoggingService.Info(logString.ToString());
            }

            // Any failed post-processing step makes the whole merge Failed, even though all
            // changes have already been written.
            if (!transferErrorsLogged) return MergeCaseResult.Failed;
            return MergeCaseResult.Succeeded;
        }

        private bool PostProcessProgramProdRegs(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, bool success, IEnumerable<ProgramId> programs)
        {
            foreach (var programId in programs)
            {
                // Programs that are not selected are not post-processed. A failure in one program
                // does not stop the others.
                if (programInfo.SelectionStatus(programId) == ProgramSelection.Selected && !PostProcessProgram(sessionData, programInfo, side, programId))
                {
                    LogWarn($"Merge error, PostProcessProgram failed. {nameof(ReprescriptionCause)}: {ReprescriptionCause}, {nameof(ProgramId)}: {programId}.");
                    success = false;
                }
            }

            return success;
        }

        private IEnumerable<TransferLog> TransferProgramProdRegs(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, IEnumerable<ProgramId> programs)
        {
            List<TransferLog> TransferLogs = new List<TransferLog>();
            foreach (var programId in programs)
            {
                if (programInfo.SelectionStatus(programId) == ProgramSelection.Selected)
                {
                    // Selected programs get the newly prescribed units merged with the retained
                    // values and are then marked as represcribed.
                    var (mergedProgramProdRegs, logsFromProgramMerge) = TransferProgramProdRegs(fittedProdRegs, prescribedProdRegs, sessionData, programInfo, side, programId);
                    prescribedProdRegs[programId].ProgramUnits = mergedProgramProdRegs.ToArray();
                    programInfo.SetReprescribed(programId);

                    if (logsFromProgramMerge?.Any() == true)
                    {
                        TransferLogs.AddRange(logsFromProgramMerge);
                    }
                }
                else if (programInfo.SelectionStatus(programId) == ProgramSelection.Skipped)
                {
                    // The copy keeps the earlier fitting's object from being changed through the
                    // prescribed data.
                    var newObject = fittedProdRegs[programId].Copy();
                    var prgUnits = newObject.ProgramUnits;
                    var transferLogs = TransferProdRegsData.TransferProperties(prescribedProdRegs[programId].ProgramUnits,
                                                           ref prgUnits, null, "InputSource", programId, "WirelessSoundQuality");
                    if (transferLogs != null && transferLogs.Any())
                    {
                        TransferLogs.AddRange(transferLogs);
                    }
                    newObject.ProgramUnits = prgUnits;
                    prescribedProdRegs[programId] = newObject;
                }
            }

            return TransferLogs;
        }


        /// <summary>
        /// Transfers general ProdRegs data from a previous session to a new session (a re-prescribing session).
        /// </summary>
        /// <param name="represcriptionCause">The re-prescribing cause</param>
        /// <param name="fittedGeneralUnits">General ProdRegs units from the previous session.</param>
        /// <param name="sessionData">Session data</param>
        /// <param name="prescribedGeneralUnits">General ProdRegs units from the new session.</param>
        /// <returns>A list of ProdRegs units with transferred data added to the prescribed units.</returns>
        /// <exception cref="T:System.InvalidOperationException">No transfer match exist for the prodreg unit to be transferred</exception>
        protected (IEnumerable<ProdRegsUnit>, IEnumerable<TransferLog>) TransferGeneralFromRetainList(ReprescriptionCause represcriptionCause,
            ISessionDataWrapper sessionData,
            IReadOnlyList<ProdRegsUnit> fittedGeneralUnits, IReadOnlyList<ProdRegsUnit> prescribedGeneralUnits)
        {
            var transferLogs = new List<TransferLog>();
            // Work is done on copies, so the caller's prescribed units stay unchanged until Merge
            // assigns the result.
            var copyPuPrescribedUnits = prescribedGeneralUnits.Select(pu => pu.Copy()).ToArray();
            // The cause name is added to the retain names. A transfer specification named after
            // the cause is therefore applied as well, on top of the ones for non-excluded retain
            // values.
            var unitsToRetain = AllRetainGeneralValues.Except(ExcludeGeneral).Select(retainValue => retainValue.ToString()).Concat(new[] { represcriptionCause.ToString() });

            var conditionsMap = new Dictionary<string, Func<bool>>()
            {
                { "FrequencyLowering", () => !options.ReprescribeFrequencyLowering && sessionData.InstrumentSupportsFrequencyLowering },
                { "InstrumentSupportsTinnitus", () => sessionData.InstrumentSupportsTinnitus},
                { "ShouldHandleMergeOfAMInPostProcessGeneral", () => !ShouldHandleMergeOfAmInPostProcessGeneral(fittedGeneralUnits.ToArray())},
                { "IsPediatricFittingModeAvailable", () => queryVariabilityModel.GetVariant("FSVM.PediatricSettings").Equals("FSVM.PediatricSettings.Available")},
            };

            foreach (var retainUnitName in unitsToRetain)
            {
                // SingleOrDefault throws when two specifications share a name. A name with no
                // specification is simply skipped.
                var transferSpecification = GeneralUnits.Value.TransferSpecification.SingleOrDefault(ts => ts.Name == retainUnitName);
                if (transferSpecification != null)
                {
                    foreach (var specUnit in transferSpecification.Unit)
                    {
                        // A condition name in the XML must be a key of conditionsMap, or the
                        // indexer throws. A missing condition means the transfer is unconditional.
                        var predicate = !string.IsNullOrEmpty(specUnit.Condition) ? conditionsMap[specUnit.Condition] : null;
                        // Retain, Exclude and the plain transfer are separate cases. A unit that
                        // lists both Retain and Exclude entries gets both transfers, in that
                        // order.
                        if (specUnit.Retain.Any())
                        {
                            // we found units to include
                            AddToLog(TransferProdRegsData.TransferProperties(fittedGeneralUnits, ref copyPuPrescribedUnits, predicate,
                                specUnit.Name, null, specUnit.Retain.Select(u => u.Name).ToArray()), transferLogs);
                        }


                        if (specUnit.Exclude.Any())
                        {
                            // we found units to exclude
                            AddToLog(TransferProdRegsData.TransferUnit(fittedGeneralUnits, ref copyPuPrescribedUnits, predicate,
                                specUnit.Name, specUnit.Exclude.Select(u => u.Name).ToArray()), transferLogs);
                        }
                        // We don't have a "specified in all cases" so do a regular transfer
                        if (!specUnit.Retain.Any() && !specUnit.Exclude.Any())
                        {
                            AddToLog(TransferProdRegsData.TransferUnit(fittedGeneralUnits, ref copyPuPrescribedUnits,
                                predicate, specUnit.Name), transferLogs);
                        }
                    }
                }
            }
            // This will be used "as is"
            return (copyPuPrescribedUnits, transferLogs);
        }

        /// <summary>
        /// Null or empty results from the transfer helpers are ignored, so the returned log is
        /// never null.
        /// </summary>
        private static void AddToLog(TransferLog[] logs, List<TransferLog> list)
        {
            if (logs != null && logs.Any())
            {
                list.AddRange(logs);
            }
        }

        /// <summary>
        /// Transfers data for a program (all units) from one program slot to another.
        /// </summary>
        /// <param name="sessionData">Session data</param>
        /// <param name="prescribedProgramUnits">Program ProdReg units from the new session.</param>
        /// <param name="programInfo">
        /// Contains information about a side's selected programs.
        /// </param>
        /// <param name="side">A side</param>
        /// <param name="programId">The program</param>
        /// <param name="fittedProgramUnits">Program ProdReg units from a previous session.</param>
        /// <returns>A list of ProdRegs units with transferred data added to the prescribed units.</returns>
        /// <exception cref="T:System.InvalidOperationException">No transfer match exist for the prodreg unit to be transferred</exception>
        private (IEnumerable<ProdRegsUnit>, IEnumerable<TransferLog>) TransferProgramFromRetainList(ISessionDataWrapper sessionData,
            HIProdRegs fittedProgramUnits, HIProdRegs prescribedProgramUnits, ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
        {
            var transferLogs = new List<TransferLog>();
            var copyPuPrescribedUnits = prescribedProgramUnits[programId].ProgramUnits.Select(pu => pu.Copy()).ToArray();

            // Both program slots are looked up by the same id, so the id must exist in the earlier
            // fitting as well.
            var fittedUnit = fittedProgramUnits[programId].ProgramUnits;
            var programTemplate = programInfo.ProgramTemplate(programId);

            var conditionsMap = new Dictionary<string, Func<bool>>()
            {
                { "FrequencyLowering", () => sessionData.InstrumentSupportsFrequencyLowering},
                { "AutoPhoneProgram", () => programId == ProgramId.Program5 },
                { "AuxAndShadowPrograms", () => (programTemplate.Contains("Shadow") | programId == ProgramId.Program7 | programId == ProgramId.Program8 | programId == ProgramId.Program9 | programId == ProgramId.Program10 | programTemplate.Contains("MicCoil"))},
            };

            // Program retain values are plain enum members. Unlike the general transfer, no
            // cause-specific specification is added here.
            var unitsToRetain = AllRetainProgramValues.Except(ExcludeProgram);

            foreach (var retainUnitName in unitsToRetain)
            {
                var transferSpecification = ProgramUnits.Value.TransferSpecification.SingleOrDefault(ts => ts.Name == retainUnitName.ToString());
                if (transferSpecification != null)
                {
                    foreach (var specUnit in transferSpecification.Unit)
                    {
                        // Tinnitus.ProgramProdRegsUnits contains several conditions which are handled with a specific method
                        if (retainUnitName == RetainProgram.Tinnitus)
                        {
                            // Tinnitus ignores the content of the spec unit and always uses the
                            // dedicated transfer. It runs again for each unit listed in the
                            // tinnitus specification.
                            TinnitusProgramProdRegsUnits(sessionData, side, programId, fittedProgramUnits, programTemplate, fittedUnit, ref copyPuPrescribedUnits);
                            continue;
                        }

                        var predicate = !string.IsNullOrEmpty(specUnit.Condition) ? conditionsMap[specUnit.Condition] : null;
                        if (specUnit.Retain.Any())
                        {
                            // we found units to include
                            AddToLog(TransferProdRegsData.TransferProperties(fittedUnit, ref copyPuPrescribedUnits, predicate,
                                specUnit.Name, programId, specUnit.Retain.Select(u => u.Name).ToArray()), transferLogs);
                        }

                        if (specUnit.Exclude.Any())
                        {
                            // we found units to exclude
                            AddToLog(TransferProdRegsData.TransferUnit(fittedUnit, ref copyPuPrescribedUnits, predicate, specUnit.Name,
                                specUnit.Exclude.Select(u => u.Name).ToArray(), programId), transferLogs);
                        }

                        if (!specUnit.Retain.Any() && !specUnit.Exclude.Any())
                        {
                            AddToLog(TransferProdRegsData.TransferUnit(fittedUnit, ref copyPuPrescribedUnits, predicate, specUnit.Name, null, programId), transferLogs);
                        }
                    }
                }
            }
            // This will be used "as is"
            return (copyPuPrescribedUnits, transferLogs);
        }

        /// <summary>
        /// Transfers the tinnitus related program units when tinnitus is supported and enabled for the program.
        /// </summary>
        private void TinnitusProgramProdRegsUnits(ISessionDataWrapper sessionData, StrictSide side, ProgramId programId, HIProdRegs fittedProdRegs, string programTemplate,
            ProdRegsUnit[] sourceUnits, ref ProdRegsUnit[] destinationUnits)
        {
            // Nothing is kept when the instrument lacks tinnitus or no program of the earlier
            // fitting had it enabled. In that case the new prescription stands.
            if (!sessionData.InstrumentSupportsTinnitus || !tinnitusEngine.IsTinnitusEnabledForAnyProgram(fittedProdRegs))
            {
                return;
            }

            var instrumentSelectionData = sessionData.InstrumentSelectionData.Value(side);
            if (!tinnitusEngine.IsTinnitusSupportedByProgramTemplate(instrumentSelectionData.InstrumentKey, instrumentSelectionData.InstrumentGeneration, programTemplate))
            {
                return;
            }

            // Local volume control and volume are always kept, and so is the microphone input
            // source, whether or not tinnitus is represcribed.
            TransferProdRegsData.TransferUnit(sourceUnits, ref destinationUnits, null, "TinnitusLocalVolumeControl", null, null);
            TransferProdRegsData.TransferUnit(sourceUnits, ref destinationUnits, null, "TinnitusVolume", null, null);
            TransferProdRegsData.TransferProperties(sourceUnits, ref destinationUnits, null, "InputSource", programId, "MicrophoneInput");

            if (options.ReprescribeTinnitus)
            {
                // Evaluated before TinnitusSound is overwritten, because the transfer would make
                // the two noise types equal. Missing values also count as a change.
                var noiseTypeChanged = !TransferProdRegsData.AreStringsEqualAndNotNull(sourceUnits, destinationUnits, "TinnitusSound", "NoiseType");
                // ShapingLevel is held back, so the newly prescribed shaping stays in place unless
                // the noise type differs.
                TransferProdRegsData.TransferUnit(sourceUnits, ref destinationUnits, null, "TinnitusSound", new[] { "ShapingLevel" }, null);
                if (noiseTypeChanged)
                {
                    var noiseType = TransferProdRegsData.GetProdRegsValue<string>(sourceUnits, "TinnitusSound", "NoiseType");
                    // When the earlier fitting used another noise type, the shaping is fetched
                    // again for that old noise type. It would not match the newly prescribed sound
                    // otherwise.
                    var shapingLevel = sessionData.GetTinnitusPrescriptionVector(side, programId, noiseType);
                    TransferProdRegsData.SetProdRegsValue<double[]>(destinationUnits, "TinnitusSound", "ShapingLevel", shapingLevel);
                }
            }
            else
            {
                // Without represcribing tinnitus, the whole sound unit is copied, shaping
                // included.
                TransferProdRegsData.TransferUnit(sourceUnits, ref destinationUnits, null, "TinnitusSound", null, null);
            }
        }

        /// <summary>
        /// Additional re-prescribing in the general section dependent on the general retainments that are not excluded
        /// </summary>
        /// <param name="sessionData">
        /// Contains additional data to be used in the <see cref="DefaultMergeCase"/>
        /// </param>
        /// <param name="programInfo">
        /// Contains information about the selected programs.
        /// </param>
        /// <param name="side">The ear side in which the represcribing takes place</param>
        /// <returns> Returns a bool indicating if the merging succeded or not </returns>
        /// <exception cref="ArgumentNullException">Thrown when data is null</exception>
        protected bool PostProcessGeneralFromRetainList(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side)
        {
            // Checked first because every retain branch reads old and new trimmer parameters from
            // the session.
            if (sessionData == null) throw new ArgumentNullException(nameof(sessionData), @"sessiondata is null");

            var success = true;
            foreach (var generalRetainValue in AllRetainGeneralValues.Except(ExcludeGeneral))
            {
                switch (generalRetainValue)
                {
                    case RetainGeneral.AdaptationManager:
                        // The mode is read from the earlier fitting's general units, not from the
                        // new prescription.
                        var currentUnits = sessionData?.OldTrimmerParameter?.HISystemConfiguration?.HIProdRegs?.Value(side)?.GeneralUnits;
                        // The backup is taken before any trimmer runs. Reapplying adaptation
                        // trimmers can reset programs, and skipped programs must keep their
                        // earlier data.
                        var prodRegsBackup = GetProdRegsBackup(sessionData, programInfo, side);
                        // In manual mode the individual step settings are reapplied. Otherwise
                        // only Progress is applied as a delta from the old matrix value.
                        if (ShouldHandleMergeOfAmInPostProcessGeneral(currentUnits))
                        {
                            success &= RetainSettingByReapplyingOldTrimmerValue("AdaptationManager", "StepDuration", side, sessionData.NewTrimmerParameter,
                                sessionData.OldTrimmerParameter);
                            success &= RetainSettingByReapplyingOldTrimmerValue("AdaptationManager", "StartStep", side, sessionData.NewTrimmerParameter,
                                sessionData.OldTrimmerParameter);
                            success &= RetainSettingByReapplyingOldTrimmerValue("AdaptationManager", "EndStep", side, sessionData.NewTrimmerParameter,
                                sessionData.OldTrimmerParameter);
                            success &= RetainSettingByReapplyingOldTrimmerValue("AdaptationManager", "Mode", side, sessionData.NewTrimmerParameter,
                                sessionData.OldTrimmerParameter);
                        }
                        else if (!IsAutomaticAdaptationManagerInManualMode(currentUnits))
                        {
                            success &= RetainSettingByReapplyingOldMatrixTrimmerValue("AdaptationManager", "Progress", side, sessionData.NewTrimmerParameter,
                                sessionData.OldTrimmerParameter, true);
                        }

                        // Reset prod regs when needed
                        if (prodRegsBackup != null)
                        {
                            var prodRegs = sessionData.NewTrimmerParameter.HISystemConfiguration.HIProdRegs.Value(side);
                            foreach (var backup in prodRegsBackup)
                            {
                                if (backup.Value != null)
                                {
                                    prodRegs[backup.Key] = backup.Value;
                                }
                            }
                        }
                        break;

                    case RetainGeneral.VolumeControl:
                        // Volume settings are applied system-wide and their absence is not treated
                        // as a failure, because logWarning is false and the result stays true.
                        success &= RetainSettingByReapplyingOldMatrixTrimmerValue("VolumeControl", "VolumeControlRangeHCP",
                            "WholeSystem", sessionData.NewTrimmerParameter, sessionData.OldTrimmerParameter, logWarning: false);

                        success &= RetainSettingByReapplyingOldTrimmerValue("VolumeControl", "VCRange", "WholeSystem",
                            sessionData.NewTrimmerParameter, sessionData.OldTrimmerParameter, logWarning: false);
                        break;
                    default:
                        break;
                }
            }
            return success;
        }

        [RQM(28012, "https://tracker.example/ccm/web/projects/Project%20Defects#action=com.ibm.team.workitem.viewWorkItem&id=28012")]
        /// <summary>
        /// Whether or not HandleMergeOfAMInPostProcessGeneral should be called in the <see cref="PostProcessGeneralFromRetainList"/> method
        /// </summary>
        protected virtual bool ShouldHandleMergeOfAmInPostProcessGeneral(ProdRegsUnit[] currentUnits)
        {
            return IsAutomaticAdaptationManagerInManualMode(currentUnits);
        }

        /// <summary>
        /// If RepsrcibeEngine should be skipped afterwards.
        /// </summary>
        protected virtual bool SkipReprescription()
        {
            return false;
        }

        /// <summary>
        /// Creates an backup of prodreg units that has been set to skipped, since they will have a reset under the general transfer.
        /// </summary>
        /// <param name="sessionData">Session data</param>
        /// <param name="programInfo">
        /// Contains information about the selected programs.
        /// </param>
        /// <param name="side">The side to investigate on</param>
        /// <returns> A dictionary with ProgramId as key and the ProdRegs as value, some may be null to indicate no value to reset</returns>
        private static Dictionary<ProgramId, ProgramProdRegs> GetProdRegsBackup(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side)
        {
            // Null means no restore is needed. It is returned whenever program info, program
            // setups or side prod regs are missing.
            if (programInfo == null) return null;
            var programSides = sessionData.NewTrimmerParameter.InstrumentSelection.Value(side)?.Programs.ProgramSetups;
            if (programSides == null) return null;
            var sideProdRegs = sessionData.NewTrimmerParameter.HISystemConfiguration.HIProdRegs.Value(side);
            if (sideProdRegs == null) return null;

            // Copy all prodRegs that has been skipped
            return programSides.Where(p=>programInfo.SelectionStatus(p.ProgramId) == ProgramSelection.Skipped)
                               .Select(p=>p.ProgramId)
                               .ToArray()
                               .ToDictionary(id=>id,
                                             id=>sideProdRegs[id]?.Copy());
        }

        /// <summary>
        /// Procedural Transfer for program dependent on the program retainments that are not excluded
        /// </summary>
        /// <param name="sessionData">
        /// Contains additional data to be used in the <see cref="DefaultMergeCase"/>
        /// </param>
        /// <param name="side">The ear side in which the represcribing takes place</param>
        /// <param name="programId">The program index that should be investigated</param>
        /// <returns> Returns a bool indicating if the merging succeded or not </returns>
        protected bool PostProcessProgramFromRetainList(ISessionDataWrapper sessionData, StrictSide side, ProgramId programId)
        {
            var success = true;
            foreach (var programRetainValue in AllRetainProgramValues.Except(ExcludeProgram))
            {
                switch (programRetainValue)
                {
                    case RetainProgram.AntiFeedback:
                        // Here the old parameter is passed first, matching this overload's
                        // parameter order, which differs from the other overloads.
                        success = RetainSettingByReapplyingOldTrimmerValue("AntiFeedback", "AntiFeedbackFMSwitch", side, programId,
                            sessionData.OldTrimmerParameter, sessionData.NewTrimmerParameter);
                        break;
                    default:
                        break;
                }
            }

            return success;
        }

        private bool RetainSettingByReapplyingOldTrimmerValue(string unitName, string propertyName, StrictSide side, ProgramId programId, TrimmerParameter oldTrimmerParameter, TrimmerParameter newTrimmerParameter)
        {
            // A program id with no standard slot cannot form a locator, so it is reported as a
            // failure without any trimmer call.
            var standardProgramSlot = programId.ToStandardProgramSlot();
            if (standardProgramSlot == ProgramSlot.Undefined)
            {
                // Do not transfer trimmer value when program is unknown.
                return false;
            }
            var trimmerLocator = TrimmerLocatorString(side, standardProgramSlot.ToLocatorName(), unitName, propertyName);
            return ExecuteTrimmer(oldTrimmerParameter, newTrimmerParameter, trimmerLocator);
        }

        private bool RetainSettingByReapplyingOldTrimmerValue(string unitName, string propertyName, StrictSide side, TrimmerParameter newTrimmerParameter, TrimmerParameter oldTrimmerParameter)
        {
            var trimmerLocator = TrimmerLocatorString(side, unitName, propertyName);
            return ExecuteTrimmer(oldTrimmerParameter, newTrimmerParameter, trimmerLocator);
        }

        private bool RetainSettingByReapplyingOldTrimmerValue(string unitName, string propertyName, string systemPart,
            TrimmerParameter newTrimmerParameter, TrimmerParameter oldTrimmerParameter, bool logWarning = true)
        {
            var trimmerLocator = TrimmerLocatorString(unitName, propertyName, systemPart);
            return ExecuteTrimmer(oldTrimmerParameter, newTrimmerParameter, trimmerLocator, logWarning);
        }

        private bool RetainSettingByReapplyingOldMatrixTrimmerValue(string unitName, string propertyName, string systemPart,
            TrimmerParameter newTrimmerParameter, TrimmerParameter oldTrimmerParameter,
            bool useTrimmerValueAsDelta = false, bool logWarning = true)
        {
            var trimmerLocator = TrimmerLocatorString(unitName, propertyName, systemPart);
            return ExecuteMatrixTrimmer(oldTrimmerParameter, newTrimmerParameter, trimmerLocator, useTrimmerValueAsDelta, logWarning);
        }

        private bool RetainSettingByReapplyingOldMatrixTrimmerValue(string unitName, string propertyName,
            StrictSide side, TrimmerParameter newTrimmerParameter, TrimmerParameter oldTrimmerParameter,
            bool useTrimmerValueAsDelta = false, bool logWarning = true)
        {
            var trimmerLocator = TrimmerLocatorString(side, unitName, propertyName);
            return ExecuteMatrixTrimmer(oldTrimmerParameter, newTrimmerParameter, trimmerLocator, useTrimmerValueAsDelta, logWarning);
        }

        private static string TrimmerLocatorString(string unit, string name, string systemPart)
        {
            // Invariant culture keeps the locator text independent of the machine's locale, for
            // example @"SystemPart=WholeSystem\Unit=VolumeControl\Name=VCRange".
            return string.Format(CultureInfo.InvariantCulture, @"SystemPart={0}\Unit={1}\Name={2}", systemPart, unit, name);
        }

        private static string TrimmerLocatorString(StrictSide side, string unit, string name)
        {
            return string.Format(CultureInfo.InvariantCulture, @"SystemPart=HearingInstrument\Side={0}\Unit={1}\Name={2}", side.ToString(), unit, name);
        }

        private static string TrimmerLocatorString(StrictSide side, string programSlot, string unit, string name)
        {
            return string.Format(CultureInfo.InvariantCulture, @"SystemPart=HearingInstrument\Side={0}\ProgramSlot={1}\Unit={2}\Name={3}", side, programSlot, unit, name);
        }

        private bool ExecuteTrimmer(TrimmerParameter oldTrimmerParameter, TrimmerParameter newTrimmerParameter, string trimmerLocator, bool logWarning = true)
        {
            var success = true;
            var locator = TrimmerLocator.Parse(trimmerLocator);
            var oldTrimmer = GetTrimmer(oldTrimmerParameter, locator);
            if (oldTrimmer != null)
            {
                var newTrimmer = GetTrimmer(newTrimmerParameter, locator);
                // No matching trimmer in the new fitting means there is nothing to retain into,
                // and that counts as success.
                if (newTrimmer == null) return true;
                // Read-only trimmers silently keep the prescribed value, and the result is still
                // success.
                if (!newTrimmer.IsReadOnly)
                {
                    var trimmerAction = new TrimmerAction
                    {
                        Locator = oldTrimmer.Locator,
                        Value = oldTrimmer.Value
                    };
                    var trimmerActions = new[] { trimmerAction };
                    trimmerEngine.Execute(newTrimmerParameter, trimmerActions);
                }
            }
            else if (logWarning)
            {
                LogWarn($"Trimmer could not be located. TrimmerLocator = {trimmerLocator}");
                success = false;
            }
            return success;
        }

        protected Trimmer GetTrimmer(TrimmerParameter trimmerParameter, TrimmerLocator locator)
        {
            var trimmers = trimmerEngine.GetTrimmers(trimmerParameter, new[] { locator });
            // Only the first match is used when a locator resolves to several trimmers.
            if (trimmers == null || trimmers.Length == 0) return null;
            return trimmers[0];
        }

        private bool ExecuteMatrixTrimmer(TrimmerParameter oldTrimmerParameter, TrimmerParameter newTrimmerParameter, string trimmerLocator, bool useTrimmerValueAsDelta = false, bool logWarning = true)
        {
            var success = true;
            var locator = TrimmerLocator.Parse(trimmerLocator);
            var trimmers = trimmerEngine.GetMatrixTrimmers(oldTrimmerParameter, new[] { locator });
            if (trimmers != null && trimmers.Length != 0)
            {
                var trimmerAction = new MatrixTrimmerAction
                {
                    Locator = trimmers[0].Locator,
                    Delta = useTrimmerValueAsDelta ? trimmers[0].Value : new[] { new[] { 0.0, 0.0 } }
                };
                var trimmerActions = new[] { trimmerAction };
                trimmerEngine.Execute(newTrimmerParameter, trimmerActions);
            }
            else if (logWarning)
            {
                LogWarn($"Trimmer could not be located. TrimmerLocator = {trimmerLocator}");
                success = false;
            }
            return success;
        }

        protected void LogWarn(string txt)
        {

            LoggingService?.Warn(txt);
        }

        private void ValidateAssignedAutophoneProgram(ISessionDataWrapper data, StrictSide side)
        {
            var newParameter = data.NewTrimmerParameter;
            var oldParameter = data.OldTrimmerParameter;

            var autophoneLocators = trimmerEngine?.QueryTrimmerLocator(newParameter, "SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=AssignAutoPhoneProgram");
            var locator = autophoneLocators?.FirstOrDefault(item => item.Side.Equals(side));
            if (locator == null) return;
            // Both lookups use the locator found in the new parameter. A missing old value falls
            // back to a default.
            var assignedProgram = trimmerEngine.GetTrimmers(newParameter, new[] { locator }).FirstOrDefault();
            var previousValue = trimmerEngine.GetTrimmers(oldParameter, new[] { locator }).FirstOrDefault();
            if (assignedProgram == null) return;

            // Falls back to the first possible value that is not disabled. It throws when every
            // value is disabled or none exist, because the assignment cannot be left empty.
            var value = previousValue?.Value ?? assignedProgram.PossibleValues.FirstOrDefault(p => !assignedProgram.DisabledValues.Contains(p));
            if (value == null)
            {
                throw new InvalidOperationException($"Trimmer {locator} has no available value");
            }
            var trimmerAction = new TrimmerAction
            {
                Locator = locator,
                Value = value
            };

            trimmerEngine.Execute(newParameter, new[] { trimmerAction });
        }

        private static bool IsAutomaticAdaptationManagerInManualMode(ProdRegsUnit[] currentUnits)
        {
            // A null unit list, no AdaptationManagerGlobal unit or no string values all count as
            // not manual.
            if (currentUnits == null) return false;
            var automaticAdaptationManagerUnit = Array.Find(currentUnits, unit => unit.Name == "AdaptationManagerGlobal");
            if (automaticAdaptationManagerUnit?.StringValue != null)
            {
                var stringValue = Array.Find(automaticAdaptationManagerUnit.StringValue, p => p.Name == "Mode");
                // The comparison is ordinal and case-sensitive, so only exactly "Manual" counts.
                return stringValue.Value.Equals("Manual");
            }

            return false;
        }
    }
}
