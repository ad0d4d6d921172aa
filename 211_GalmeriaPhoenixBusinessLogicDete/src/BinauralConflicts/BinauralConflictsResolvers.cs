/*
 * Implements one exported singleton handler per binaural setting conflict, each accepting only
 * decisions whose Conflict matches its BinauralSettingsType. The program assignment and label
 * handlers pass the side chosen in the decision to the program engine, the tinnitus handler resets
 * tinnitus settings, and the SSD and bone-conduction handlers rewrite the patient's per-side flags
 * and then represcribe. Handlers change the passed SessionData in place or through the engines
 * they call, and they queue UI notifications on the returned result as post events instead of
 * raising them directly. Trimmer conflicts are gathered per side from adjusted session copies and
 * given to a resolver chain built on each call.
 */
using System;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts
{
    [Export(typeof(IBinauralConflictHandler), IsSingleton = true)]
    internal class BinauralProgramMismatchHandler : BinauralConflictHandler<BinauralConflictDecision>
    {
        private readonly IProgramEngine programEngine;
        private readonly IProgramInfoHandler programInfoHandler;
        /// <summary>
        /// Consulted once per assignment conflict to decide whether the patient-level fitting
        /// rationale is overwritten from an instrument program.
        /// </summary>
        private readonly IQueryVariabilityModel queryVariabilityModel;

        [ImportingConstructor]
        internal BinauralProgramMismatchHandler(IUICallbacks uiCallbacks, IProgramEngine programEngine, IProgramInfoHandler programInfoHandler, IQueryVariabilityModel queryVariabilityModel)
            : base(uiCallbacks)
        {
            this.programEngine = programEngine;
            this.programInfoHandler = programInfoHandler;
            this.queryVariabilityModel = queryVariabilityModel;
        }

        protected override bool CanExecuteHandler(BinauralConflictDecision decision)
        {
            // Handles only ProgramsAssignment conflicts; other conflict types are left to the
            // other exported handlers.
            return decision.Conflict == BinauralSettingsType.ProgramsAssignment;
        }

        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, BinauralConflictDecision decision)
        {
            // The decision's Side is nullable, and this conflict cannot be resolved without
            // knowing which ear wins, so a missing side throws before any session data is touched.
            if (decision.Side == null)
                throw new ArgumentException("a Side must be chosen to process ProgramsAssignment conflict");

            var side = decision.Side.Value;
            // Snapshot of the session taken before any change; it is later passed together with
            // the changed session to EnforceTrimmerRules, so the engine receives both the previous
            // and the new state.
            var sessionDataCopy = sessionData.Copy();

            // The chosen side goes first and its opposite second, so Side = Left gives the call
            // (Left, Right).
            programEngine.CopyProgramsAssignment(sessionData, side, side.Flip());

            var systemProdRegs = sessionData.HISystemConfiguration;
            // With no HI system configuration the tinnitus state synchronisation is skipped;
            // otherwise it runs for each entry HIProdRegs enumerates, after the assignment has
            // been copied.
            if (systemProdRegs != null)
            {
                foreach (var prodRegs in systemProdRegs.HIProdRegs.AsEnumerable())
                {
                    programInfoHandler.SynchronizeTinnitusState(prodRegs);
                }
            }

            var result = new BinauralConflictExecutionResult(decision.Conflict);

            // Must come after the copy step so that sessionData already holds the new assignment
            // when it is passed next to the pre-change snapshot.
            programEngine.EnforceTrimmerRules(sessionDataCopy, sessionData);

            // Only under the RationalePerHI variant is the patient-wide rationale overwritten, and
            // it is taken from the left instrument's Home program whichever side was chosen.
            if (queryVariabilityModel.GetVariant("FSVM.FittingRationaleAssignment") == "FSVM.FittingRationaleAssignment.RationalePerHI")
                sessionData.ClientData.ClinicalPatient.FittingRationaleId = sessionData.InstrumentSelection.Left.Programs[ProgramId.Home].RationaleName;
            // The notification is queued on the result rather than raised here; the lambda
            // captures sessionData, so it reports that session's id when the post event runs.
            result.AddPostEvent(() => this.UICallbacks.RaiseProgramManagerStateChanged(sessionData.SessionId));
            return result;
        }
    }

    [Export(typeof(IBinauralConflictHandler), IsSingleton = true)]
    internal class BinauralProgramLabelsHandler : BinauralConflictHandler<BinauralConflictDecision>
    {
        private readonly IProgramEngine programEngine;

        [ImportingConstructor]
        internal BinauralProgramLabelsHandler(IUICallbacks uiCallbacks, IProgramEngine programEngine)
            : base(uiCallbacks)
        {
            this.programEngine = programEngine;
        }

        protected override bool CanExecuteHandler(BinauralConflictDecision decision)
        {
            // Handles only ProgramsLabel conflicts.
            return decision.Conflict == BinauralSettingsType.ProgramsLabel;
        }

        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, BinauralConflictDecision decision)
        {
            if (decision.Side == null)
                throw new ArgumentException("a Side must be chosen to process ProgramsLabel conflict");

            var side = decision.Side.Value;

            // Unlike the assignment handler, no snapshot, tinnitus sync or trimmer rule
            // enforcement happens here; only the program engine's label alignment runs, given the
            // chosen side.
            programEngine.AlignProgramLabels(sessionData, side, false);

            var result = new BinauralConflictExecutionResult(decision.Conflict);
            result.AddPostEvent(() => this.UICallbacks.RaiseProgramManagerStateChanged(sessionData.SessionId));

            return result;
        }
    }

    [Export(typeof(IBinauralConflictHandler), IsSingleton = true)]
    internal class BinauralTinnitusForceOffConflictHandler : BinauralConflictHandler<BinauralConflictDecision>
    {
        private readonly ITinnitusSettingsHelper tinnitusSettingsHelper;

        [ImportingConstructor]
        internal BinauralTinnitusForceOffConflictHandler(
            IUICallbacks uiCallbacks,
            ITinnitusSettingsHelper tinnitusSettingsHelper)
            : base(uiCallbacks)
        {
            this.tinnitusSettingsHelper = tinnitusSettingsHelper;
        }

        protected override bool CanExecuteHandler(BinauralConflictDecision decision)
        {
            // Handles only TinnitusForceOff conflicts.
            return decision.Conflict == BinauralSettingsType.TinnitusForceOff;
        }

        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, BinauralConflictDecision decision)
        {
            // The decision's Side is not read: the helper receives the whole session and no side
            // is passed.
            this.tinnitusSettingsHelper.ResetTinnitusSettings(sessionData);
            var result = new BinauralConflictExecutionResult(decision.Conflict);
            // Queues a settings requery notification, not the program manager change used by the
            // program handlers.
            result.AddPostEvent(() => this.UICallbacks.RaiseInstrumentSettingsRequerySuggested(sessionData.SessionId));
            return result;
        }
    }

    [Export(typeof(IBinauralConflictHandler), IsSingleton = true)]
    internal class BinauralSingleSidedDeafnessConflictHandler : BinauralConflictHandler<BinauralConflictDecision>
    {
        /// <summary>
        /// Holds the same instance that is passed to the base constructor, so it and the inherited
        /// UICallbacks property refer to one object.
        /// </summary>
        private readonly IUICallbacks uiCallbacks;
        private readonly IReprescribeEngine represcribeEngine;

        [ImportingConstructor]
        internal BinauralSingleSidedDeafnessConflictHandler(
            IUICallbacks uiCallbacks,
            IReprescribeEngine represcribeEngine)
            : base(uiCallbacks)
        {
            this.uiCallbacks = uiCallbacks;
            this.represcribeEngine = represcribeEngine;
        }

        protected override bool CanExecuteHandler(BinauralConflictDecision decision)
        {
            return decision.Conflict == BinauralSettingsType.HasSsd;
        }

        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, BinauralConflictDecision decision)
        {
            if (!decision.Side.HasValue)
                throw new ArgumentException("Missing side decision");

            var side = decision.Side.Value;
            // The chosen side's current SSD flag is kept as it is; only the opposite side may be
            // adjusted.
            var newValue = sessionData.ClientData.ClinicalPatient.HasSSD.Value(side);
            var changedSides = new List<StrictSide>();

            var newHasSSD = new Sideable<bool>();
            newHasSSD.Assign(side, newValue);

            var oppositeSsdState = sessionData.ClientData.ClinicalPatient.HasSSD.Value(side.Flip());

            // If SSD is to be turned on, we make sure to turn it off for the other side
            if (newValue)
                oppositeSsdState = false;
            // Worked cases: chosen Left with Left = true and Right = true gives Left = true, Right
            // = false; chosen Left with Left = false and Right = true leaves Right true, so both
            // sides keep their values.
            newHasSSD.Assign(side.Flip(), oppositeSsdState);

            // Track which sides get changed
            if (sessionData.ClientData.ClinicalPatient.HasSSD.Left != newHasSSD.Left)
                changedSides.Add(StrictSide.Left);
            if (sessionData.ClientData.ClinicalPatient.HasSSD.Right != newHasSSD.Right)
                changedSides.Add(StrictSide.Right);

            // The new object replaces the patient's HasSSD, so the event queued below reads these
            // new values when it runs.
            sessionData.ClientData.ClinicalPatient.HasSSD = newHasSSD;

            var result = new BinauralConflictExecutionResult(decision.Conflict);

            // Only an actual change marks the session unsaved and queues the SSD notification.
            if (changedSides.Any())
            {
                sessionData.IsSaved = false;
                result.AddPostEvent(
                    () => uiCallbacks.RaiseSSDChanged(sessionData.SessionId, sessionData.ClientData.ClinicalPatient.HasSSD));
            }

            // Represcription for the opposite side runs even when no flag changed.
            represcribeEngine.Represcribe(sessionData, ReprescriptionCause.HasSSD, new[] { side.Flip() }, null, new ReprescriptionOptions());

            return result;
        }
    }

    [Export(typeof(IBinauralConflictHandler), IsSingleton = true)]
    internal class BinauralBCExclusionConflictHandler : BinauralConflictHandler<BinauralConflictDecision>
    {
        private readonly IReprescribeEngine represcribeEngine;

        [ImportingConstructor]
        internal BinauralBCExclusionConflictHandler(IUICallbacks uiCallbacks, IReprescribeEngine represcribeEngine)
            : base(uiCallbacks)
        {
            this.represcribeEngine = represcribeEngine;
        }

        protected override bool CanExecuteHandler(BinauralConflictDecision decision)
        {
            return decision.Conflict == BinauralSettingsType.IsBCAudiogramExcluded;
        }

        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, BinauralConflictDecision decision)
        {
            var clinicalPatient = sessionData.ClientData.ClinicalPatient;

            // True if either side is excluded, false if neither is or the value is null; e.g. Left
            // = false, Right = true makes both sides true below.
            var oldBc = clinicalPatient.IsBCAudiogramExcluded?.Any(x => x) ?? false;

            var newValue = new Sideable<bool>
            {
                Left = oldBc,
                Right = oldBc
            };

            var changedSides = new List<StrictSide>();
            // When IsBCAudiogramExcluded was null, the lifted comparison of null with false is
            // unequal, so both sides count as changed.
            if (clinicalPatient.IsBCAudiogramExcluded?.Left != newValue.Left)
                changedSides.Add(StrictSide.Left);
            if (clinicalPatient.IsBCAudiogramExcluded?.Right != newValue.Right)
                changedSides.Add(StrictSide.Right);

            clinicalPatient.IsBCAudiogramExcluded = newValue;

            var result = new BinauralConflictExecutionResult(decision.Conflict);

            if (changedSides.Any())
            {
                sessionData.IsSaved = false;
                result.AddPostEvent(
                    () => this.UICallbacks.RaiseBcInclusionChanged(sessionData.SessionId));
            }

            // Only the changed sides are represcribed, with an empty program slot list; when
            // nothing changed the side array is empty, yet the call is still made.
            represcribeEngine.Represcribe(sessionData, ReprescriptionCause.IsBCAudiogramExcluded, changedSides.ToArray(), Array.Empty<ProgramSlot>(), new ReprescriptionOptions());

            return result;
        }
    }

    [Export(typeof(IBinauralConflictHandler), IsSingleton = true)]
    public partial class BinauralTrimmerConflictHandler : BinauralConflictHandler<TrimmerConflictDecision>, ILoggable
    {
        private ITrimmerEngine TrimmerEngine { get; }
        private IPrescriptionEngine PrescriptionEngine { get; }
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Logging is optional and stays null when no instance is supplied; it is passed as is to
        /// each resolver chain built in ExecuteHandler.
        /// </summary>
        [ImportingConstructor]
        public BinauralTrimmerConflictHandler(IUICallbacks uiCallbacks, ITrimmerEngine trimmerEngine, IPrescriptionEngine prescriptionEngine,
            [Instance(IsOptional = true)] ILogging<BinauralTrimmerConflictHandler> logging = null) : base(uiCallbacks)
        {
            this.TrimmerEngine = trimmerEngine;
            this.PrescriptionEngine = prescriptionEngine;
            Logging = logging;
        }

        protected override bool CanExecuteHandler(TrimmerConflictDecision decision)
        {
            // Accepts both the plain and the matrix trimmer incompatibility conflicts;
            // ExecuteHandler branches on which one it received.
            return decision.Conflict == BinauralSettingsType.TrimmerIncompatibility ||
                   decision.Conflict == BinauralSettingsType.TrimmerMatrixIncompatibility;
        }

        protected override BinauralConflictExecutionResult ExecuteHandler(SessionData sessionData, TrimmerConflictDecision decision)
        {
            // A new resolver chain is built on every execution from the engines and logger held by
            // this handler.
            var resolver = TrimmerConflictsResolverFactory.CreateResolver(TrimmerEngine, PrescriptionEngine, Logging);
            if (decision.Conflict == BinauralSettingsType.TrimmerIncompatibility)
            {
                var trimmers = GetTrimmers(sessionData, decision.TrimmerPaths);
                resolver.ResolveConflict(sessionData, trimmers, decision.Side);
            }
            else
            {
                var matrixTrimmers = GetMatrixTrimmers(sessionData, decision.TrimmerPaths);
                resolver.ResolveConflict(sessionData, matrixTrimmers, decision.Side);
            }
            // No post event is queued for trimmer conflicts; the result only records which
            // conflict was handled.
            return new BinauralConflictExecutionResult(decision.Conflict);
        }

        /// <summary>
        /// For each ear, builds a session copy in which the opposite ear is overwritten with that
        /// ear's product registers and instrument selection, reads the trimmers there and stores
        /// them under that ear; so the Left entry holds trimmers read from a session whose two
        /// sides both carry the Left settings, and likewise for Right.
        /// </summary>
        private Sideable<T[]> GetTrimmers<T>(SessionData sessionData, Func<TrimmerParameter, TrimmerLocator[], T[]> getTrimmers, string[] incompatibleTrimmerPaths)
        {
            var sideableTrimmers = new Sideable<T[]>();
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // A fresh copy per side keeps the overwrite made during the Left pass from leaking
                // into the Right pass.
                var copiedSessionData = sessionData.Copy();
                var prodRegs = copiedSessionData.HISystemConfiguration.HIProdRegs.Value(side).Copy();
                copiedSessionData.HISystemConfiguration.HIProdRegs.Assign(side.Flip(), prodRegs);

                var instrumentSelection = copiedSessionData.InstrumentSelection.Value(side).Copy();
                copiedSessionData.InstrumentSelection.Assign(side.Flip(), instrumentSelection);

                // Locators are regenerated after the swap so they reflect the duplicated
                // configuration before the TrimmerParameter is built from it.
                copiedSessionData.HISystemConfiguration?.GenerateLocators();
                var trimmerParameter = new TrimmerParameter(copiedSessionData);
                // The paths are parsed again for each side; an invalid one throws from
                // ConvertToLocators before any trimmers are read for that side.
                var locators = ConvertToLocators(incompatibleTrimmerPaths).ToArray();
                var trimmers = getTrimmers(trimmerParameter, locators);
                sideableTrimmers.Assign(side, trimmers);
            }
            return sideableTrimmers;
        }

        /// <summary>
        /// All-or-nothing parse: the first path whose TrimmerLocator is not valid throws
        /// ArgumentException for the parameter queries, and an empty input yields an empty list.
        /// </summary>
        private List<TrimmerLocator> ConvertToLocators(IEnumerable<string> queries)
        {
            var result = new List<TrimmerLocator>();
            foreach (var query in queries)
            {
                var trimmerLocator = TrimmerLocator.Parse(query);
                if (trimmerLocator.IsValid())
                {
                    result.Add(trimmerLocator);
                }
                else
                {
                    throw new ArgumentException("Invalid locator", "queries");
                }
            }

            return result;
        }
    }
}
