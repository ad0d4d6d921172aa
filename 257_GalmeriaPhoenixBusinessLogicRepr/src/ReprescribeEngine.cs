/*
 * Represcribes hearing-instrument settings for a fitting session. Represcribe works on a copy of
 * the session: the prescription engine computes fresh per-side prod regs for all instruments, a
 * merge case chosen from the cause and options merges them side by side into the copy, and the
 * tinnitus engine then runs its mandatory adjustment on the sides that changed.
 * TransferAdjustedGainFromP1 runs the same path on a second copy and carries the caller's Program1
 * MPO and GainSTIG offsets from that fresh prescription over to other programs of the caller's
 * session. EnforceFoigLimit runs one trimmer action per requested side and program. All trimmer
 * reads and writes go through the trimmer engine, using TrimmerParameter wrappers built over a
 * SessionData.
 */
using Syrora.AudiologyService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    [Export(typeof(IReprescribeEngine), IsSingleton = true)]
    class ReprescribeEngine : IReprescribeEngine, ILoggable
    {
        #region Private Fields

        /// <summary>
        /// Program whose gain matrices are the reference when TransferAdjustedGainFromP1 computes
        /// deltas for the other programs.
        /// </summary>
        private const ProgramSlot BaseProgramForGainDelta = ProgramSlot.Program1;

        private readonly IPrescriptionEngine            prescriptionEngine;
        private readonly IClinicalDataEngine            clinicalDataEngine;
        private readonly IQueryVariabilityModel         variabilityModel;
        private readonly IQueryConstantsModel           constantsModel;
        /// <summary>
        /// Optional import, so this can be null; Logging then returns null as well.
        /// </summary>
        private readonly Lazy<ILogging<ReprescribeEngine>>  logging;

        private readonly IMergeCaseFactory              mergeCaseFactory;

        private readonly ITinnitusEngine                tinnitusEngine;
        private readonly ITrimmerEngine                 trimmerEngine;

        #endregion

        #region Properties

        /// <summary>
        /// Null-conditional so that an engine built without logging does not throw here.
        /// </summary>
        public ILogging Logging => logging?.Value;

        #endregion

        #region Constructor

        /// <summary>
        /// Dependencies are stored as given; nothing is validated or called during construction.
        /// </summary>
        [ImportingConstructor]
        public ReprescribeEngine
           (IPrescriptionEngine             prescriptionEngine,
            IClinicalDataEngine             clinicalDataEngine,
            IQueryVariabilityModel          variabilityModel,
            IQueryConstantsModel            constantsModel,
            IMergeCaseFactory               mergeCaseFactory,
            ITinnitusEngine                 tinnitusEngine,
            ITrimmerEngine                  trimmerEngine,
            [Instance(IsOptional = true)] Lazy<ILogging<ReprescribeEngine>>
                                            logging = null)
        {
            this.prescriptionEngine = prescriptionEngine;
            this.clinicalDataEngine = clinicalDataEngine;
            this.variabilityModel = variabilityModel;
            this.constantsModel = constantsModel;
            this.mergeCaseFactory = mergeCaseFactory;
            this.tinnitusEngine = tinnitusEngine;
            this.trimmerEngine = trimmerEngine;
            this.logging = logging;
        }

        #endregion

        #region IReprescribeEngine members

        /// <summary>
        /// The caller's session is never modified, because all work happens on sessionData.Copy().
        /// The represcribed copy comes back in ReprescribedSession only when at least one side was
        /// actually merged.
        /// </summary>
        public ReprescriptionResult Represcribe(
            SessionData           sessionData,
            ReprescriptionCause   represcriptionCause,
            StrictSide[]          sidesRequested,
            ProgramSlot[]         programs,
            ReprescriptionOptions options)
        {
            // A null session is logged and answered with a result that carries only the cause; no
            // represcription is attempted.
            if (sessionData == null)
            {
                this.Log().Warn("No session data, Call ignored");
                return new ReprescriptionResult {
                    CompletedResult = new ReprescriptionCompletedResult {
                        Cause = represcriptionCause
                    }
                };
            }

            return ReprescribeInternal(sessionData.Copy(), represcriptionCause, sidesRequested, programs, options);
        }

        /// <summary>
        /// Mutates the sessionData it is given, so callers must pass a copy. Each early return
        /// hands back a result holding only the cause, with ReprescribedSession left unset.
        /// </summary>
        private ReprescriptionResult ReprescribeInternal(SessionData sessionData,
            ReprescriptionCause represcriptionCause,
            StrictSide[] sidesRequested,
            ProgramSlot[] programs,
            ReprescriptionOptions options)
        {
            var result = new ReprescriptionResult { CompletedResult = new ReprescriptionCompletedResult { Cause = represcriptionCause } };
            var currentProdRegs = sessionData.HISystemConfiguration.HIProdRegs;

            // Null means a requested side has no prod regs, or there are no sides at all; the
            // represcription is then abandoned.
            var sidesToReprescribe = DetermineSides(sessionData.SessionId, sidesRequested, currentProdRegs);
            if (sidesToReprescribe == null) return result;

            // The factory picks the merge behaviour from the cause, the options and the session. A
            // null result means this cause has no defined behaviour.
            var mergeCase = this.mergeCaseFactory.Map(represcriptionCause, options, sessionData);
            if (mergeCase == null)
            {
                this.Log().Warn("No represcribe behavior for cause {0}.", represcriptionCause, sessionData.SessionId);
                return result;
            }

            // Only an in-situ selection switches the clinical rationale from adult to child before
            // prescribing.
            if (represcriptionCause == ReprescriptionCause.InsituSelect)
            {
                this.clinicalDataEngine.UpdateRationaleFromAdultToChild(sessionData);
            }

            // Built from the requested programs and the instrument selection. Invalid input stops
            // the run, and its error text is logged.
            var programInfo = new ProgramInfo(programs, sessionData.InstrumentSelection);
            if (!programInfo.IsValid)
            {
                this.Log().Warn(programInfo.ErrorInfo, sessionData.SessionId);
                return result;
            }

            // Currently, the warehouse (underlying Prescription Engine) only handles represcriptions for all instruments:
            var externalInfo = PrescriptionExternalInfoFactory.CreatePrescriptionExternalInfo(currentProdRegs);
            // Prescribes for the initial adaptation step. The current prod regs only reach the
            // prescription through externalInfo.
            var newProdRegs = this.prescriptionEngine.PrescribeProdRegs(
                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                sessionData.InstrumentSelection,
                (PreferenceData)sessionData.HcpPreferences,
                AdaptationStep.Initial,
                externalInfo);

            // Aborts unless the prescription produced prod regs for every side that is about to be
            // merged.
            if (!ArePrescribedProdRegsConsistent(newProdRegs.HIProdRegs, sidesToReprescribe, sessionData.SessionId))
            {
                return result;
            }

            // Wraps the session, the constants and variability models, and the prescription engine
            // for the merge case. The two TrimmerParameters wrap the session itself and a separate
            // copy, so writes to one are not visible through the other.
            var data = new SessionDataWrapper(sessionData, new TrimmerParameter(sessionData), new TrimmerParameter(sessionData.Copy()),
                this.variabilityModel, this.constantsModel, this.prescriptionEngine);
            var sidesToAdjustForTinnitus = MergeProdRegs(sessionData, represcriptionCause, currentProdRegs,
                sidesToReprescribe, mergeCase, programInfo, newProdRegs, data, result);

            // If no side was merged, the session is cleared so that ReprescribedSession comes back
            // null; callers such as TransferAdjustedGainFromP1 test for exactly that.
            if (sidesToAdjustForTinnitus.Length == 0) sessionData = null;
            else
            {
                // Reported programs are filled in only for the sides that were merged.
                result.CompletedResult.ReprescribedPrograms = new Sideable<ProgramSlot[]>();

                foreach (var side in sidesToAdjustForTinnitus)
                {
                    // The program info decides, per side, which program ids the merge actually
                    // represcribed.
                    var represcribedPrograms = programInfo.Value(side).GetReprescribedPrograms();
                    // Program ids without a slot mapping come back as ProgramSlot.None and are
                    // dropped here, so only mapped programs are reported.
                    var represcribedProgramSlots = represcribedPrograms.Select(ProgramIdToSlot).Where(s => s != ProgramSlot.None).ToArray();
                    result.CompletedResult.ReprescribedPrograms.Assign(side, represcribedProgramSlots);
                }
            }

            result.ReprescribedSession = sessionData;
            return result;
        }

        /// <summary>
        /// Merges each side in turn and returns the sides whose new prod regs were written into
        /// sessionData. The tinnitus result is recorded on completedResult.
        /// </summary>
        private StrictSide[] MergeProdRegs(SessionData sessionData, ReprescriptionCause represcriptionCause,
            Sideable<HIProdRegs> currentProdRegs, StrictSide[] sidesToReprescribe, DefaultMergeCase mergeCase,
            ProgramInfo programInfo, SystemProdRegs newProdRegs, SessionDataWrapper data,
            ReprescriptionResult completedResult)
        {
            // Without a data wrapper nothing is merged, so the caller treats the session as
            // unchanged.
            if (data == null) return Array.Empty<StrictSide>();
            var sidesToAdjustForTinnitus = new List<StrictSide>();
            foreach (var side in sidesToReprescribe)
            {
                var hiProdRegs = newProdRegs.HIProdRegs.Value(side);
                // Gives the wrapper's new trimmer parameter the freshly prescribed regs for this
                // side. The null-conditional chain silently skips the assignment when any link is
                // missing.
                data.NewTrimmerParameter?.HISystemConfiguration?.HIProdRegs?.Assign(side, hiProdRegs);

                var result = mergeCase.Merge(represcriptionCause, currentProdRegs.Value(side), hiProdRegs, data, programInfo.Value(side), side);
                var message = string.Format(CultureInfo.InvariantCulture,
                    "Represcription result: {0}, Side: {1}, ReprescriptionCause: {2}", result, side, represcriptionCause);
                // Results not listed here are merged without a log entry.
                switch (result)
                {
                    case MergeCaseResult.Succeeded:
                    case MergeCaseResult.Skipped:
                        this.Log().Info(message, sessionData.SessionId);
                        break;

                    case MergeCaseResult.Failed:
                        message += ". See previous log entries for detailed information.";
                        this.Log().Warn(message, sessionData.SessionId);
                        break;
                }

                // Failed results also replace the side's prod regs and are counted as changed.
                // Only Skipped leaves the current regs in place.
                if (result != MergeCaseResult.Skipped)
                {
                    sessionData.HISystemConfiguration.HIProdRegs.Assign(side, hiProdRegs);
                    sidesToAdjustForTinnitus.Add(side);
                }
            }

            // Always called, even with an empty side list. Its ShapingLevelChanged flag is copied
            // into the result.
            var validationResult = this.tinnitusEngine.PerformMandatoryAdjustment(sessionData, sidesToAdjustForTinnitus.ToArray());
            completedResult.TinnitusShapingLevelChangedOnValidation = validationResult.ShapingLevelChanged;

            return sidesToAdjustForTinnitus.ToArray();
        }

        /// <summary>
        /// With an explicit request, every requested side must already have prod regs, otherwise
        /// null is returned. Without a request, all sides present in the current prod regs are
        /// used. An empty outcome from either path also yields null.
        /// </summary>
        private StrictSide[] DetermineSides(string sessionId, StrictSide[] sidesRequested, Sideable<HIProdRegs> currentProdRegs)
        {
            StrictSide[] sidesToReprescribe;

            if (sidesRequested != null)
            {
                foreach (var side in sidesRequested)
                {
                    if (!currentProdRegs.HasSide(side))
                    {
                        this.Log().Warn("No prod regs on side {0}.", side, sessionId);
                        return null;
                    }
                }
                sidesToReprescribe = sidesRequested;
            }
            else
            {
                sidesToReprescribe = currentProdRegs.StrictSides().ToArray();
            }

            return sidesToReprescribe.Length > 0 ? sidesToReprescribe : null;
        }

        /// <summary>
        /// Maps each listed program id to the slot of the same number. Any other id yields
        /// ProgramSlot.None, which callers filter out.
        /// </summary>
        private static ProgramSlot ProgramIdToSlot(ProgramId programId)
        {
            switch (programId)
            {
                case ProgramId.P1:
                    return ProgramSlot.Program1;
                case ProgramId.P2:
                    return ProgramSlot.Program2;
                case ProgramId.P3:
                    return ProgramSlot.Program3;
                case ProgramId.P4:
                    return ProgramSlot.Program4;
                case ProgramId.P7:
                    return ProgramSlot.Program7;
                case ProgramId.P8:
                    return ProgramSlot.Program8;
                case ProgramId.P9:
                    return ProgramSlot.Program9;
                case ProgramId.P10:
                    return ProgramSlot.Program10;
                default:
                    return ProgramSlot.None;
            }
        }

        /// <summary>
        /// Returns false, with a warning, when the prescription gave no per-side data or lacks a
        /// value for any side to be represcribed.
        /// </summary>
        private bool ArePrescribedProdRegsConsistent(Sideable<HIProdRegs> prescribedProdRegs, StrictSide[] sidesToReprescribe, string sessionId)
        {
            if (prescribedProdRegs == null)
            {
                this.Log().Warn("Error while obtaining prescribed settings.", sessionId);
                return false;
            }

            foreach (var side in sidesToReprescribe)
            {
                if (prescribedProdRegs.Value(side) == null)
                {
                    this.Log().Warn("No prescribed prod regs on side {0}.", side, sessionId);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Leaves the caller's Program1 as it is and, for each other selected program, adds the
        /// difference between the caller's Program1 and a freshly prescribed Program1. A null
        /// programSlots means every user program of the selected instruments. Returns the distinct
        /// sides that were touched, or an empty array if no side qualifies or the represcription
        /// changed nothing.
        /// </summary>
        public StrictSide[] TransferAdjustedGainFromP1(SessionData sessionData, Sideable<ProgramSlot[]> programSlots)
        {
            var sidesToReprescribe = GetSides(programSlots, sessionData);
            if (!sidesToReprescribe.Any())
            {
                return Array.Empty<StrictSide>();
            }

            // Program1 is always included here, so the represcription also produces the base
            // program the deltas are measured from.
            var programSlotUnified = GetProgramSlotsUnified(sessionData.InstrumentSelection, programSlots);
            // The fresh prescription is built on this copy; the caller's session only receives the
            // deltas afterwards.
            var currentSessionData = sessionData.Copy();

            currentSessionData = this.ReprescribeInternal(
                    currentSessionData, ReprescriptionCause.Initial, sidesToReprescribe, programSlotUnified, new ReprescriptionOptions()).ReprescribedSession;
            if (currentSessionData == null)
            {
                return Array.Empty<StrictSide>();
            }

            // Materialised once, because it is both iterated here and used for the returned sides.
            var transferArguments = CreateTransferArguments(programSlots, programSlotUnified, sidesToReprescribe).ToArray();
            foreach (var transferArgument in transferArguments)
            {
                // Each call writes into the caller's sessionData and may also change
                // currentSessionData's Program1, so later programs see those changes.
                ApplyGainDeltaFromBaseProgram(sessionData, transferArgument.Program, currentSessionData, transferArgument.Sides);
            }

            return transferArguments.SelectMany(t => t.Sides).Distinct().ToArray();
        }

        /// <summary>
        /// Queues one LegalizeWithFoigLimit action per side and requested program, targeting that
        /// program's anti-feedback LimitActionProgram trimmer. The actions run directly on the
        /// given session. Returns the locators of the trimmers the engine reports as modified, or
        /// an empty array when nothing was requested.
        /// </summary>
        public string[] EnforceFoigLimit(SessionData sessionData, Sideable<ProgramSlot[]> programs)
        {
            var actions = new List<TrimmerAction>();

            foreach (var side in programs.StrictSides())
            {
                foreach (var program in programs.Value(side))
                {
                    actions.Add(new TrimmerAction
                    {
                        Value = "LegalizeWithFoigLimit",
                        Locator = Locator<ProgramSlot, TrimmerLocator>.Parse($"SystemPart=HearingInstrument\\Side={side}\\ProgramSlot={program.ToLocatorName()}" +
                            "\\Unit=AntiFeedback\\Name=LimitActionProgram")
                    });
                }
            }

            // The trimmer engine is only invoked when at least one program was requested.
            if (actions.Any())
            {
                var parameter = new TrimmerParameter(sessionData);
                var results = trimmerEngine.Execute(parameter, actions.ToArray());
                return results.ModifiedTrimmers.Select(locator => locator.ToString()).ToArray();
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// One entry per program except Program1. A side is included when programSlots is null,
        /// because the comparison with false is then true, or when that side's list contains the
        /// program. Example: Left=[P2], Right=[P2,P3] with unified [P1,P2,P3] gives P2 with {Left,
        /// Right} and P3 with {Right}.
        /// </summary>
        private static IEnumerable<TransferArgs> CreateTransferArguments(Sideable<ProgramSlot[]> programSlots, IEnumerable<ProgramSlot> programSlotUnified, StrictSide[] sides)
        {
            return programSlotUnified
                .Where(program => program != ProgramSlot.Program1)
                .Select(program => new { program, selectedSides = sides.Where(s => programSlots?.Value(s).Contains(program) != false) })
                .Select(f => new TransferArgs {Program = f.program, Sides = f.selectedSides.ToArray()});
        }

        /// <summary>
        /// With no request, slots come from the program setups of the first selected instrument
        /// only. Otherwise Program1 is prepended to the distinct requested slots. Either way only
        /// slots in AllUserPrograms are kept.
        /// </summary>
        private static ProgramSlot[] GetProgramSlotsUnified(Sideable<InstrumentSelectionData> instrumentSelection, Sideable<ProgramSlot[]> programSlots)
        {
            var slotsForSelectedInstruments = programSlots == null
                ? instrumentSelection.AsEnumerable()
                    .First().Programs.ProgramSetups.Select(p => ProgramIdToSlot(p.ProgramId))
                : new[] { ProgramSlot.Program1 }.Concat(programSlots.AsEnumerable().SelectMany(p => p).Distinct());

            return slotsForSelectedInstruments.Where(p => ProgramSlots.AllUserPrograms.Contains(p)).ToArray();
        }

        /// <summary>
        /// Returns the sides that have an instrument and at least one requested program. If any
        /// side with requested programs has no instrument, the whole request is rejected with an
        /// empty array. A null request means all instrument sides.
        /// </summary>
        private StrictSide[] GetSides(Sideable<ProgramSlot[]> programSlots, SessionData sessionData)
        {
            var sidesInSessionData = sessionData.InstrumentSelection.StrictSides().ToArray();

            if (!sidesInSessionData.Any())
            {
                this.Log().Warn("ReprescribeBasedOnProgram: No instruments selected");
                return sidesInSessionData;
            }

            if (programSlots == null) return sidesInSessionData;

            var prescribableSides = new List<StrictSide>();
            var sidesMatchesWithRequest = true;

            // Sides whose requested program list is empty are ignored rather than rejected.
            foreach (var side in programSlots.StrictSides())
            {
                if (programSlots.HasSide(side) && programSlots.Value(side).Any())
                {
                    if (sidesInSessionData.Contains(side))
                    {
                        prescribableSides.Add(side);
                    }
                    else
                    {
                        sidesMatchesWithRequest = false;
                    }
                }
            }

            if (sidesMatchesWithRequest)
            {
                return prescribableSides.ToArray();
            }

            this.Log().Warn("ReprescribeBasedOnProgram: represcription requested on a side with no instrument selected");
            return Array.Empty<StrictSide>();

        }

        #endregion

        #region FittingLibrary member

        /// <summary>
        /// Works in three steps, in order: it applies the MPO delta, copies the caller's Program1
        /// SoundPerception values, and then applies the GainSTIG delta. The copy runs before
        /// GainSTIG, so the GainSTIG trimmers are read after it.
        /// </summary>
        private void ApplyGainDeltaFromBaseProgram(SessionData sessionData, ProgramSlot programSlot, SessionData initialSessionData, StrictSide[] sides)
        {
            // MPO difference
            ApplyDeltaFromBaseToTarget(sessionData, programSlot, initialSessionData, sides, "Unit=Gain\\Name=MPO");
            // Only writable Program1 SoundPerception trimmers of the caller's session are
            // collected; null means there are none.
            var mpojs = GetTrimmerActions(sessionData, "Unit=SoundPerception", ProgramSlot.Program1);
            if (mpojs != null)
            {
                // The first call re-points the shared actions at the target program. The second
                // call points them back at Program1 and writes the same values into the
                // represcribed copy, since SetTrimmerValues changes the action locators in place.
                SetTrimmerValues(sessionData, mpojs, programSlot, null); // keep the value taken from program1 after represcriptions
                SetTrimmerValues(initialSessionData, mpojs, ProgramSlot.Program1);
            }

            // Gain STIG
            ApplyDeltaFromBaseToTarget(sessionData, programSlot, initialSessionData, sides, "Unit=Gain\\Name=GainSTIG");
        }

        /// <summary>
        /// For each side, the target program's writable matrix receives caller-Program1 minus
        /// represcribed-Program1 as a delta. Any missing matrix set stops the step without changes.
        /// </summary>
        private void ApplyDeltaFromBaseToTarget(SessionData sessionData, ProgramSlot programSlot, SessionData initialSessionData, StrictSide[] sides, string trimmerQuery)
        {
            var keyParameters = new TrimmerParameter(initialSessionData);

            var gainIds = GetMatrixTrimmersForProgram(keyParameters, BaseProgramForGainDelta, trimmerQuery);
            if (gainIds == null) return;

            var sessionDataResult = new TrimmerParameter(sessionData);
            var resultAfterRepresciption = GetMatrixTrimmersForProgram(sessionDataResult, BaseProgramForGainDelta, trimmerQuery);
            if (resultAfterRepresciption == null) return;

            var modifiedGainIds = GetMatrixTrimmersForProgram(sessionDataResult, programSlot, trimmerQuery);
            if (modifiedGainIds == null) return;

            // Both sides are prepared up front. Sides that are not processed keep no Delta and are
            // dropped before execution.
            var actions = new Sideable<MatrixTrimmerAction>
            {
                Left = new MatrixTrimmerAction(),
                Right = new MatrixTrimmerAction()
            };

            // Compute new values
            foreach (var side in sides)
            {
                // Read-only target trimmers are skipped, so that side gets no action.
                var gainValueId = modifiedGainIds.FirstOrDefault(tr => tr.Locator.Side.Equals(side) && !tr.IsReadOnly);
                if (gainValueId == null) continue;
                // Compute difference between result and base (program1)
                actions.Value(side).Delta = CalculateDeltaGain(side, gainIds, resultAfterRepresciption);
                actions.Value(side).CrossoverFrequencies = gainValueId.CrossoverFrequencies;
                actions.Value(side).Frequencies = gainValueId.Frequencies;
                actions.Value(side).Levels = gainValueId.Levels;
                actions.Value(side).Locator = gainValueId.Locator;
            }

            // Unlinking stops the engine from spreading the delta from this target program to the
            // others.
            sessionDataResult.AreProgramsLinked = false;  // ensure that only the target program is represcribed
            this.trimmerEngine.Execute(sessionDataResult, actions.AsEnumerable().Where(action => action.Delta != null).ToArray());
        }

        /// <summary>
        /// Return value - <paramref name="initialGainTrimmer"/> values
        /// </summary>
        private static double[][] CalculateDeltaGain(StrictSide side, MatrixTrimmer[] initialGainTrimmer, MatrixTrimmer[] modifiedGainTrimmer)
        {
            // Example: modified [[3,5]] minus initial [[1,2]] gives [[2,3]]. First throws if
            // either array lacks the side, and Zip cuts each row to the shorter length.
            var gainId = modifiedGainTrimmer.First(tr => tr.Locator.Side.Equals(side));
            var initialGain = initialGainTrimmer.First(tr => tr.Locator.Side.Equals(side));
            var result = new double[gainId.Value.Length][];
            for (var i = 0; i < result.Length; i++)
            {
                var gains = gainId.Value[i];
                var initialGains = initialGain.Value[i];
                result[i] = gains.Zip(initialGains, (m, n) => m - n).ToArray();
            }

            return result;
        }

        private MatrixTrimmer[] GetMatrixTrimmersForProgram(
            TrimmerParameter trimmerParameter,
            ProgramSlot programSlot,
            string trimmerQuery)
        {
            // Invariant formatting keeps the locator text independent of the current culture.
            var query = FormattableString.Invariant($"ProgramSlot={programSlot.ToLocatorName()}\\{trimmerQuery}");
            return GetMatrixTrimmers(trimmerParameter, query);
        }

        /// <summary>
        /// Null stands for no matching locators, and callers stop on it instead of reading an empty
        /// set.
        /// </summary>
        private MatrixTrimmer[] GetMatrixTrimmers(TrimmerParameter parameter, string query)
        {
            var trimmerIds = trimmerEngine.QueryTrimmerLocator(parameter, query);
            if (trimmerIds == null || !trimmerIds.Any()) return null;

            return trimmerEngine.GetMatrixTrimmers(parameter, trimmerIds);
        }

        /// <summary>
        /// Changes each passed action's locator, and its value when actionValue is non-empty; null
        /// or empty keeps the value that was read. Actions whose trimmers are missing or include a
        /// read-only one are skipped, and the rest run in one batch.
        /// </summary>
        private void SetTrimmerValues(SessionData currentData, TrimmerAction[] trimmerActions, ProgramSlot programSlot, string actionValue = "")
        {
            var trimmerParameter = new TrimmerParameter(currentData);
            var trimmerActionList = new List<TrimmerAction>();
            foreach (var trimmerAction in trimmerActions)
            {
                trimmerAction.Locator = trimmerAction.Locator.CloneWithProgram(programSlot);
                if (!string.IsNullOrEmpty(actionValue))
                {
                    trimmerAction.Value = actionValue;
                }

                var trimmers = trimmerEngine.GetTrimmers(trimmerParameter, new[] { trimmerAction.Locator });
                if (trimmers != null && !trimmers.Any(t => t.IsReadOnly))
                {
                    trimmerActionList.Add(trimmerAction);
                }
            }

            trimmerEngine.Execute(trimmerParameter, trimmerActionList.ToArray());
        }

        /// <summary>
        /// Queries across all programs and then keeps only the writable actions of the given
        /// program. Null when the query finds nothing.
        /// </summary>
        private TrimmerAction[] GetTrimmerActions(SessionData currentData, string trimmerQuery, ProgramSlot programSlot)
        {
            var trimmerParameter = new TrimmerParameter(currentData);
            var trimmerIds = trimmerEngine.QueryTrimmerLocator(trimmerParameter, trimmerQuery);
            if (trimmerIds == null || !trimmerIds.Any()) return null;

            var trimmers = trimmerEngine.GetTrimmers(trimmerParameter, trimmerIds);
            if (trimmers == null || !trimmers.Any()) return null;

            return ToTrimmerActions(trimmers).Where(action => action.Locator.ProgramSlot.Equals(programSlot)).ToArray();
        }

        /// <summary>
        /// Null and read-only trimmers are dropped. The result is lazy and is evaluated by the
        /// caller's ToArray.
        /// </summary>
        private static IEnumerable<TrimmerAction> ToTrimmerActions(IEnumerable<Trimmer> originalValues)
        {
            var newActionValues = originalValues.Where(value => value is { IsReadOnly: false })
                .Select(value => new TrimmerAction { Value = value.Value, Locator = value.Locator });

            return newActionValues;
        }

        #endregion
        /// <summary>
        /// Pairs a target program with the sides that should receive its Program1 delta.
        /// </summary>
        private struct TransferArgs
        {
            public ProgramSlot Program { get; set; }

            public StrictSide[] Sides { get; set; }
        }
    }
}
