/*
 * Manages the feedback limit state of a fitting session. It switches each side between predicted
 * and measured limits, reduces gain, starts, accepts and cancels trimming, discards measurements,
 * and stores or clears each program's original gain as a restore point. Each writing operation
 * opens a writable accessor on the session and turns the request into trimmer actions, one per
 * side and program slot. Each action's locator comes from a configured format string. The trimmer
 * engine runs every action, and each result goes through HandleExecuteResult, which writes back
 * the product registers and raises trimmer and response events on the broker; the accessor is
 * committed once at the end. The query methods use a read-only accessor and inspect the limit
 * source trimmer, and configuration flags can disable trimming or discarding or treat trimmed
 * limits as original.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    /// <summary>
    /// This is the feedback limit manager implementatation.
    /// </summary>
    [Export("Implementation", typeof(IFeedbackLimitManager), IsSingleton = true)]
    internal sealed class FeedbackLimitManagerImplementation : IFeedbackLimitManager, ILoggable
    {
        public const string FeedbackLimitHiDataName = "FeedbackLimitHIData";
        public const string FeedbackLimitProgramDataName = "FeedbackLimitProgramData";
        public const string FeedbackMeasurementHIDataName = "FeedbackMeasurementHiData";

        /// <summary>
        /// Trimmer action values: each is sent as TrimmerAction.Value to the trimmer engine, which
        /// applies it at a locator for one side and program slot.
        /// </summary>
        private const string ActReduceGain = "ReduceGainToCurrent";
        private const string ActReduceGainTrimmed = "ReduceGainToModified";
        private const string ActStartTrim = "StartModify";
        private const string ActCancelTrim = "CancelModify";
        private const string ActAcceptTrim = "AcceptModification";
        private const string ActRestoreOriginalGain = "RestoreOriginalGain";
        private const string ActResetMeasurementOriginal = "ResetMeasurement";
        private const string ActResetMeasurementTrimmed = "ResetMeasurementModified";
        private const string ActSetFeedbackLimitToPredicted = "SetFeedbackLimitToPredicted";
        private const string ActSetFeedbackLimitToMeasured = "SetFeedbackLimitToMeasured";

        private readonly Galmeria.Phoenix.BusinessLogic.SessionStorage.ISessionStorage sessionStorage;
        private readonly Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ITrimmerEngine trimmerEngine;
        /// <summary>
        /// Resolved only when TryCreateWritableDataAccessor builds a writable accessor, so
        /// read-only queries never create the prescription engine.
        /// </summary>
        private readonly Lazy<Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.IPrescriptionEngine> prescriptionEngine;
        private readonly IFeedbackLimitManagerConfiguration configuration;
        private readonly IQueryConstantsModel queryConstantsModel;
        /// <summary>
        /// Event broker for trimmer, response and operation-completed notifications; every call
        /// goes through ?. so a null broker just drops the events.
        /// </summary>
        private readonly Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker callback;

        /// <summary>
        /// Set from the optional logging import and may therefore be null.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackLimitManagerImplementation" /> class.
        /// </summary>
        /// <param name="sessionStorage">The session storage provider.</param>
        /// <param name="trimmerEngine">The trimmer engine.</param>
        /// <param name="prescriptionEngine">The prescription engine.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="queryConstantsModel">The query constants model provider.</param>
        /// <param name="callback">The callback to public.</param>
        /// <param name="logging">The logging instance.</param>
        [ImportingConstructor]
        public FeedbackLimitManagerImplementation(ISessionStorage sessionStorage, ITrimmerEngine trimmerEngine, Lazy<IPrescriptionEngine> prescriptionEngine, IFeedbackLimitManagerConfiguration configuration, IQueryConstantsModel queryConstantsModel, IFittingEngineEventBroker callback, [Instance(IsOptional = true)] ILogging<FeedbackLimitManagerImplementation> logging = null)
        {
            // Only stores the dependencies; no session or trimmer work happens until a public
            // method is called.
            this.sessionStorage = sessionStorage;
            this.trimmerEngine = trimmerEngine;
            this.prescriptionEngine = prescriptionEngine;
            this.configuration = configuration;
            this.queryConstantsModel = queryConstantsModel;
            this.callback = callback;

            Logging = logging;
        }

        /// <summary>
        /// Gets source.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="side">The corresponding side.</param>
        /// <param name="program">The corresponding program.</param>
        /// <returns>FeedbackLimitSource.</returns>
        public FeedbackLimitSource GetSource(string fittingSessionId, StrictSide side, ProgramSlot program)
        {
            // The source is held per side, so this overload just delegates to the side-level
            // lookup on the trimmer engine.
            return GetSource(fittingSessionId, side);
        }

        /// <summary>
        /// Sets the source.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="feedbackLimitSource">The new limit source.</param>
        /// <param name="side">The corresponding side.</param>
        public void SetSource(string fittingSessionId, FeedbackLimitSource feedbackLimitSource, StrictSide side)
        {
            // The check opens its own read accessor; on refusal no writable accessor is opened,
            // the refusal is logged and the broker gets a completed notice with the flag set to
            // true.
            if (CanSetSource(fittingSessionId, feedbackLimitSource, side) == false)
            {
                GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, null, "SetFeedbackLimitSource cannot change source {0}", () => feedbackLimitSource);

                OnFeedbackMeasurementOperationFailed(fittingSessionId, nameof(SetSource), side);
                return;
            }

            // Everything below runs inside one writable accessor and is committed once, only after
            // the trimmer actions and their results have been handled.
            WriteableFeedbackLimitDataAccessor feedbackLimitDataAccessor;
            if (TryCreateWritableDataAccessor(fittingSessionId, out feedbackLimitDataAccessor))
            {
                using (feedbackLimitDataAccessor)
                {
                    if (feedbackLimitSource == FeedbackLimitSource.Predicted)
                    {
                        // Set predicted limit if there is no precicted limit
                        if (feedbackLimitDataAccessor.HiData?.Value(side)?.PredictedLimit == null
                            || feedbackLimitDataAccessor.HiData.Value(side).PredictedLimit.Values.Any() == false)
                        {
                            feedbackLimitDataAccessor.SetPredictedLimit(side);
                        }
                    }

                    GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, null, "SetFeedbackLimitSource {0} {1}", () => feedbackLimitSource);

                    // Translates the requested source into the trimmer action that switches one
                    // program to it.
                    Dictionary<FeedbackLimitSource, string> map = new Dictionary<FeedbackLimitSource, string>
                    {
                        { FeedbackLimitSource.Measured, ActSetFeedbackLimitToMeasured },
                        { FeedbackLimitSource.Predicted, ActSetFeedbackLimitToPredicted },
                    };

                    // Guards the mapping: if FeedbackLimitSource gains a name without an entry
                    // here, the counts differ and this throws before Commit, so nothing is
                    // committed.
                    if (Enum.GetNames(typeof(FeedbackLimitSource)).Length != map.Count)
                    {
                        throw new InvalidOperationException(FormattableString.Invariant($"Missing {typeof(FeedbackLimitSource)} handler to trimmer action mapping"));
                    }

                    // The parameter wraps the accessor's session, so the engine sees any predicted
                    // limit just set above.
                    var parameter = new TrimmerParameter(feedbackLimitDataAccessor.Session);

                    // Each program setup of the side is mapped to its standard slot, slots of None
                    // are dropped, and one action per remaining slot is built; the HI-level
                    // locator format gets the side as {0} and the slot's locator name as {1}.
                    var trimmerActions = from p in feedbackLimitDataAccessor.Session.InstrumentSelection?.Value(side)?.Programs?.ProgramSetups
                                                                 .Select(setup => new { ps = setup, progSlot = setup.ProgramId.ToStandardProgramSlot() })
                                                                 .Where(f => f.progSlot != ProgramSlot.None)
                                                                 .Select(f => f.progSlot)
                                         select new { ps = p, ta = new TrimmerAction { Value = map[feedbackLimitSource], Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.InvariantCulture, this.configuration.LimitActionHiLocator, side, p.ToLocatorName())) } };
                    // All program actions for the side go to the engine in a single Execute call,
                    // producing one combined result.
                    var result = this.trimmerEngine.Execute(parameter, trimmerActions.Select(f => f.ta).ToArray());

                    // Writes the returned system configuration for this side into the accessor and
                    // publishes the changed trimmers and curves before the commit.
                    this.HandleExecuteResult(feedbackLimitDataAccessor, result, side);

                    feedbackLimitDataAccessor.Commit(nameof(SetSource));
                }
            }
            else
            {
                // A session that cannot be opened for writing is reported to the broker the same
                // way as a refused source change.
                this.OnFeedbackMeasurementOperationFailed(fittingSessionId, nameof(SetSource), side);
            }
        }

        /// <summary>
        /// Determines whether this instance can set source for the specified fitting session identifier.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="feedbackLimitSource">The limit source.</param>
        /// <param name="side">The corresponding side.</param>
        /// <returns><c>true</c> if this instance can set source for the specified fitting session identifier; otherwise, <c>false</c>.</returns>
        public bool CanSetSource(string fittingSessionId, FeedbackLimitSource feedbackLimitSource, StrictSide side)
        {
            // Stays false when the session is missing or the requested source is neither Predicted
            // nor Measured.
            var result = false;

            // Read before the accessor check; for a missing session it falls back to Predicted,
            // but the null accessor below still forces false.
            var limitSource = this.GetSource(fittingSessionId, side);
            var feedbackLimitDataAccessor = this.GetSessionForRead(fittingSessionId);
            if (feedbackLimitDataAccessor != null)
            {
                switch (feedbackLimitSource)
                {
                    case FeedbackLimitSource.Predicted:
                        // Switching to Predicted is allowed whenever the side is not already on
                        // it; no data is required.
                        result = limitSource != FeedbackLimitSource.Predicted;
                        break;
                    case FeedbackLimitSource.Measured:
                        // Switching to Measured also requires an original measured limit with at
                        // least one value for the side.
                        if (feedbackLimitSource != limitSource
                            && feedbackLimitDataAccessor.HiData?.Value(side)?.MeasuredLimitOriginal != null
                            && feedbackLimitDataAccessor.HiData.Value(side).MeasuredLimitOriginal.Values.Any())
                        {
                            result = true;
                        }

                        break;
                    default:
                        GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Error(s), fittingSessionId, side, null, "CanSetSource unaware of source {0}", () => feedbackLimitSource);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reduce gain for the specified <paramref name="scope"/>
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="scope">The action scope</param>
        /// <param name="type">The type of limit.</param>
        public void ReduceGain(string fittingSessionId, ActionScope scope, MeasuredLimitType type)
        {
            // When no writable accessor can be created, the method does nothing beyond the error
            // logged by the helper.
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // With TreatTrimmedAsOriginalForReduce set, a trimmed request is handled
                    // exactly like an original one.
                    if (type == MeasuredLimitType.Trimmed && this.configuration.TreatTrimmedAsOriginalForReduce)
                    {
                        GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, null, null, $"{nameof(this.ReduceGain)}: treat trimmed as original is active in the configuration");
                        type = MeasuredLimitType.Original;
                    }

                    // Picks the action once; every side and program in the scope receives the same
                    // value.
                    var actionValue = ActReduceGain;
                    if (type == MeasuredLimitType.Trimmed)
                    {
                        actionValue = ActReduceGainTrimmed;
                    }

                    // Each valid side and program pair of the scope gets its own Execute call and
                    // result handling; pairs the helper rejects are skipped without touching the
                    // session.
                    this.IterateActionScope(accessor, scope, (side, progSlot) =>
                        {
                            GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, progSlot, $"{nameof(ReduceGain)} to {{0}}", () => type);
                            var parameter = new TrimmerParameter(accessor.Session);

                            var trimmerAction = new TrimmerAction
                            {
                                Value = actionValue,
                                Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.CurrentCulture, this.configuration.LimitActionProgramLocator, side, progSlot.ToLocatorName())),
                            };
                            var result = this.trimmerEngine.Execute(parameter, trimmerAction);
                            this.HandleExecuteResult(accessor, result, side);
                        });

                    // A single commit covers all pairs, including when the scope yielded no valid
                    // pair at all.
                    accessor.Commit(nameof(ReduceGain));
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can trim the specified action scope.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="scope">The action scope</param>
        /// <param name="strategy">The trimming strategy.</param>
        /// <returns><c>true</c> if this instance can trim the specified fitting session identifier; otherwise, <c>false</c>.</returns>
        public bool CanTrim(string fittingSessionId, ActionScope scope, TrimmingStrategy strategy)
        {
            // The configuration switch overrides everything, so no session lookup happens when
            // trimming is disabled.
            if (this.configuration.DisableTrim)
            {
                GenerateLogWithContext(() => this.Log().IsWarnEnabled, (s) => this.Log().Warn(s), fittingSessionId, null, null, $"{nameof(this.configuration.DisableTrim)} is active in the configuration");
                GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, $"{nameof(CanTrim)} -> false");

                return false;
            }

            var accessor = this.GetSessionForRead(fittingSessionId);
            if (accessor != null)
            {
                // Caches HasMeasuredLimit per side, so the trimmer engine is queried at most once
                // per side, not once per program.
                Sideable<bool?> measLimit = new Sideable<bool?>();
                var okCount = 0;
                // totalCount is the number of pairs the helper accepted; okCount counts those
                // whose side has a measured limit.
                var totalCount = this.IterateActionScope(accessor, scope, (side, progSlot) =>
                {
                    if (!measLimit.Value(side).HasValue)
                    {
                        measLimit.Assign(side, this.HasMeasuredLimit(accessor, side));
                    }

                    if (measLimit.Value(side).Value)
                    {
                        okCount++;
                    }
                });

                // Every accepted pair must be trimmable and at least one must exist. For sides A
                // and B with programs P1 and P2, all present, totalCount is 4; if B lacks a
                // measured limit okCount is 2 and the result is false, and an empty scope gives 0
                // and false.
                if (okCount == totalCount && okCount > 0)
                {
                    GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, $"{nameof(CanTrim)} -> true");
                    return true;
                }
            }

            GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, $"{nameof(CanTrim)} -> false");

            return false;
        }

        /// <summary>
        /// Apply trimming for the specified <paramref name="scope"/>
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="scope">The action scope</param>
        /// <param name="strategy">The trimming strategy.</param>
        public void Trim(string fittingSessionId, ActionScope scope, TrimmingStrategy strategy)
        {
            // Same configuration guard as CanTrim, applied here as well so a caller that skips
            // CanTrim still cannot start a trim.
            if (this.configuration.DisableTrim)
            {
                GenerateLogWithContext(() => this.Log().IsWarnEnabled, (s) => this.Log().Warn(s), fittingSessionId, null, null, $"{nameof(this.configuration.DisableTrim)} is active in the configuration");
                return;
            }

            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // Per-side cache as in CanTrim; pairs on sides without a measured limit are
                    // silently passed over.
                    Sideable<bool?> measLimit = new Sideable<bool?>();
                    this.IterateActionScope(accessor, scope, (side, progSlot) =>
                    {
                        if (!measLimit.Value(side).HasValue)
                        {
                            measLimit.Assign(side, this.HasMeasuredLimit(accessor, side));
                        }

                        if (measLimit.Value(side).Value)
                        {
                            GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, progSlot, $"Start trim {{0}}", () => strategy);
                            // The program data entry is keyed by program id, so the slot is
                            // resolved first; ConvertTrimmingStrategy throws ArgumentException for
                            // anything but SameFitting, which IterateActionScope catches and logs,
                            // skipping that pair.
                            accessor.ProgramData.Value(side)[ProgramSlotToProgramId(accessor, progSlot)].ModifierStrategy = ConvertTrimmingStrategy(strategy);

                            var parameter = new TrimmerParameter(accessor.Session);

                            var trimmerAction = new TrimmerAction
                            {
                                Value = ActStartTrim,
                                Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.InvariantCulture, this.configuration.LimitActionProgramLocator, side, progSlot.ToLocatorName())),
                            };
                            // The StartModify action runs only after the strategy is stored on the
                            // program data, so the accessor already holds the strategy when the
                            // result is handled.
                            var result = this.trimmerEngine.Execute(parameter, trimmerAction);
                            this.HandleExecuteResult(accessor, result, side);
                        }
                    });

                    // One commit for the whole scope, made even if every pair was skipped.
                    accessor.Commit(nameof(Trim));
                }
            }
        }

        /// <summary>
        /// Accept trimming.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        public void AcceptTrimming(string fittingSessionId)
        {
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // Accepting is not limited to a scope: every side of the instrument selection
                    // and every program with a standard slot is processed, without checking for a
                    // measured limit.
                    foreach (var side in accessor.Session.InstrumentSelection.StrictSides<InstrumentSelectionData>())
                    {
                        if (accessor.Session.InstrumentSelection.Value(side).Programs != null)
                        {
                            foreach (var setup in accessor.Session.InstrumentSelection.Value(side).Programs.ProgramSetups)
                            {
                                // Setups whose program has no standard slot map to None and are
                                // left out.
                                var progSlot = setup.ProgramId.ToStandardProgramSlot();
                                if (progSlot != ProgramSlot.None)
                                {
                                    GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, progSlot, "Accept trimming");
                                    var parameter = new TrimmerParameter(accessor.Session);

                                    var trimmerAction = new TrimmerAction
                                    {
                                        Value = ActAcceptTrim,
                                        Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.InvariantCulture, this.configuration.LimitActionProgramLocator, side, progSlot.ToLocatorName())),
                                    };
                                    var result = this.trimmerEngine.Execute(parameter, trimmerAction);
                                    this.HandleExecuteResult(accessor, result, side);
                                }
                            }
                        }
                    }

                    // All accept actions of both sides are committed together.
                    accessor.Commit(nameof(AcceptTrimming));
                }
            }
        }

        /// <summary>
        /// Cancel trimming.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        public void CancelTrimming(string fittingSessionId)
        {
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // Delegates per side to the private overload so DiscardMeasurement can reuse
                    // the same cancel logic inside its own accessor.
                    foreach (var side in accessor.Session.InstrumentSelection.StrictSides<InstrumentSelectionData>())
                    {
                        this.CancelTrimming(accessor, side, fittingSessionId);
                    }

                    accessor.Commit(nameof(CancelTrimming));
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can discard measurement for the specified <paramref name="type"/>.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="sides">The affected sides.</param>
        /// <param name="type">The measured limit type to be discarded.</param>
        /// <returns><c>true</c> if this instance can discard measurement for the specified <paramref name="type"/>; otherwise, <c>false</c>.</returns>
        public bool CanDiscardMeasurement(string fittingSessionId, StrictSide[] sides, MeasuredLimitType type)
        {
            // The configuration switch blocks discarding before any other check.
            if (this.configuration.DisableDiscardMeasurement)
            {
                GenerateLogWithContext(() => this.Log().IsWarnEnabled, (s) => this.Log().Warn(s), fittingSessionId, null, null, $"{nameof(this.configuration.DisableDiscardMeasurement)} is active in the configuration");
                GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, $"{nameof(CanDiscardMeasurement)} -> false");
                return false;
            }

            // With the option set, a trimmed request is checked as original, which only needs a
            // measured limit on the side.
            if (this.configuration.TreatTrimmedAsOriginalForDiscard && type == MeasuredLimitType.Trimmed)
            {
                GenerateLogWithContext(() => this.Log().IsWarnEnabled, (s) => this.Log().Warn(s), fittingSessionId, null, null, $"{nameof(this.configuration.TreatTrimmedAsOriginalForDiscard)} is active in the configuration");
                type = MeasuredLimitType.Original;
            }

            var result = false;
            var accessor = this.GetSessionForRead(fittingSessionId);
            if (accessor != null)
            {
                // Results are ORed, so true means at least one listed side can discard; an empty
                // side array yields false.
                foreach (var side in sides)
                {
                    result |= this.CanDiscardMeasurement(accessor, side, type);
                }
            }

            GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, $"{nameof(CanDiscardMeasurement)} -> {{0}}", () => result);
            return result;
        }

        /// <summary>
        /// Discard measured limits for the specified side.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="sides">The affected sides.</param>
        /// <param name="type">The measured limit type to be discarded.</param>
        public void DiscardMeasurement(string fittingSessionId, StrictSide[] sides, MeasuredLimitType type)
        {
            // Applies the same trimmed-to-original folding as CanDiscardMeasurement so both reach
            // the same per-side decision.
            if (this.configuration.TreatTrimmedAsOriginalForDiscard && type == MeasuredLimitType.Trimmed)
            {
                GenerateLogWithContext(() => this.Log().IsWarnEnabled, (s) => this.Log().Warn(s), fittingSessionId, null, null, $"{nameof(this.configuration.TreatTrimmedAsOriginalForDiscard)} is active in the configuration");
                type = MeasuredLimitType.Original;
            }

            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    foreach (var side in sides)
                    {
                        // Each side is checked again against this writable accessor; sides that
                        // fail the check are left unchanged.
                        if (this.CanDiscardMeasurement(accessor, side, type))
                        {
                            GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, null, "Discard measurement {0}", () => type);
                            // Pending trims on all of the side's programs are cancelled through
                            // the trimmer engine before the limit data is replaced.
                            this.CancelTrimming(accessor, side, fittingSessionId);

                            // The predicted limit is written before the measurement is cleared, so
                            // the side always has a limit to fall back on.
                            accessor.SetPredictedLimit(side);
                            accessor.ClearMeasurement(side);

                            var parameter = new TrimmerParameter(accessor.Session);
                            // One reset action per standard program slot of the side, using the
                            // HI-level locator; the action value depends on whether the original
                            // or the trimmed measurement is discarded.
                            var trimmerActions = from p in accessor.Session.InstrumentSelection?.Value(side)?.Programs?.ProgramSetups
                                                                .Select(setup => new { ps = setup, progSlot = setup.ProgramId.ToStandardProgramSlot() })
                                                                .Where(f => f.progSlot != ProgramSlot.None)
                                                                .Select(f => f.progSlot)
                                             select new { ps = p, ta = new TrimmerAction { Value = type == MeasuredLimitType.Original ? ActResetMeasurementOriginal : ActResetMeasurementTrimmed, Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.InvariantCulture, this.configuration.LimitActionHiLocator, side, p.ToLocatorName())) } };
                            var result = this.trimmerEngine.Execute(parameter, trimmerActions.Select(f => f.ta).ToArray());

                            this.HandleExecuteResult(accessor, result, side);
                            // Marks the session as unsaved after the reset so the discarded
                            // measurement shows as a pending change.
                            accessor.Session.IsSaved = false;
                        }
                    }

                    accessor.Commit(nameof(DiscardMeasurement));
                }
            }
        }

        /// <summary>
        /// Removes a restore point for all programs
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        public void RemoveRestorePoint(string fittingSessionId)
        {
            // Null and empty ids are both rejected with ArgumentNullException before any accessor
            // is opened.
            if (string.IsNullOrEmpty(fittingSessionId))
            {
                throw new ArgumentNullException(nameof(fittingSessionId));
            }

            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // With no program list, the gain is cleared for the user programs of every
                    // side present in the product registers.
                    ClearGainForRestorePoint(accessor);
                    accessor.Commit(nameof(RemoveRestorePoint));
                }
            }
        }

        /// <summary>
        /// Sets a restore point for all programs
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        public void SetRestorePoint(string fittingSessionId)
        {
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // With no program list, the current gain map of every user program is stored
                    // as its restore point.
                    SetGainForRestorePoint(accessor);
                    accessor.Commit(nameof(SetRestorePoint));
                }
            }
        }

        /// <summary>
        /// Removes a restore point for the provided programs.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="programs">Specific programs to set restore point for, where Null sides add all available programs</param>
        public void RemoveRestorePoint(string fittingSessionId, Sideable<ProgramSlot[]> programs)
        {
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // A null side inside programs adds nothing for that side; only sides with
                    // entries that also exist in the product registers are cleared.
                    ClearGainForRestorePoint(accessor, programs);
                    accessor.Commit(nameof(RemoveRestorePoint));
                }
            }
        }

        /// <summary>
        /// Sets a restore point for the provided programs.
        /// </summary>
        /// <param name="fittingSessionId">fitting session identifier.</param>
        /// <param name="programs">Specific programs to set restore point for, where Null sides add all available programs</param>
        public void SetRestorePoint(string fittingSessionId, Sideable<ProgramSlot[]> programs)
        {
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // Program slots are resolved to ids here, so an unresolvable slot throws
                    // ArgumentException out of this method before the commit.
                    SetGainForRestorePoint(accessor, programs);
                    accessor.Commit(nameof(SetRestorePoint));
                }
            }
        }


        /// <summary>
        /// Restore original gain for selected sides.
        /// </summary>
        public void RestoreOriginalGain(string fittingSessionId, StrictSide[] sides)
        {
            if (this.TryCreateWritableDataAccessor(fittingSessionId, out var accessor))
            {
                using (accessor)
                {
                    // Sides whose instrument selection or program list is missing are skipped
                    // rather than failing.
                    foreach (var side in sides.Where(s => accessor.Session.InstrumentSelection?.Value(s)?.Programs != null))
                    {
                        foreach (var progSlot in accessor.Session.InstrumentSelection.Value(side).Programs.ProgramSetups
                                                    .Select(setup => new { ps = setup, progSlot = setup.ProgramId.ToStandardProgramSlot() })
                                                    .Where(f => f.progSlot != ProgramSlot.None)
                                                    .Select(f => f.progSlot))
                        {
                            GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, progSlot, ActRestoreOriginalGain);
                            var parameter = new TrimmerParameter(accessor.Session);
                            // Uses the program-level locator format, filled with the side and the
                            // slot's locator name, the same as trim and reduce actions.
                            var trimLoc = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.InvariantCulture, this.configuration.LimitActionProgramLocator, side, progSlot.ToLocatorName()));
                            var action = new TrimmerAction { Value = ActRestoreOriginalGain, Locator = trimLoc };
                            var result = this.trimmerEngine.Execute(parameter, action);
                            HandleExecuteResult(accessor, result, side);
                        }
                    }

                    // The action name doubles as the commit label.
                    accessor.Commit(ActRestoreOriginalGain);
                }
            }
        }

        private FeedbackLimitSource GetSource(string fittingSessionId, StrictSide side)
        {
            // Every failure path below returns Predicted, so callers always get a source even when
            // the session, side or trimmer is missing.
            var accessor = this.GetSessionForRead(fittingSessionId);
            if (accessor == null)
            {
                return FeedbackLimitSource.Predicted;
            }

            if (accessor.Session.InstrumentSelection == null || !accessor.Session.InstrumentSelection.HasSide(side))
            {
                this.Log().Error("GetSource is called for a selection without the requested side.");
                return FeedbackLimitSource.Predicted;
            }

            var parameter = new TrimmerParameter(accessor.Session);
            var limitSourceLocator = this.configuration.SidesLimitSourceLocator.Value(side);
            // The side's limit source trimmer is looked up through the configured locator; exactly
            // one match is required.
            var trimmers = this.trimmerEngine.GetTrimmers(parameter, new TrimmerLocator[] { limitSourceLocator });
            if (trimmers.Length != 1)
            {
                GenerateLogWithContext(() => this.Log().IsErrorEnabled, (s) => this.Log().Error(s), fittingSessionId, side, null, "Unable to get trimmer {0}", () => limitSourceLocator);
                return FeedbackLimitSource.Predicted;
            }

            // The trimmer's value must be a FeedbackLimitSource name, since Enum.Parse throws for
            // anything else.
            var source = ParseLimitSource(trimmers[0].Value);
            GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, side, null, "GetSource: feedback limit source is {0}", () => source);
            return source;
        }

        private static void SetGainForRestorePoint(WriteableFeedbackLimitDataAccessor accessor, Sideable<ProgramSlot[]> programs = null)
        {
            // The side's product registers may be absent; a missing side or program unit then
            // stores a null gain.
            var hiRegsSides = accessor.Session.HISystemConfiguration?.HIProdRegs;
            // Resolves the target program ids per side, either all user programs or the given
            // slots.
            var affectedPrograms = GetAffectedPrograms(accessor, programs);
            foreach (var side in affectedPrograms.StrictSides())
            {
                var hiRegs = hiRegsSides?.Value(side);
                var progDataSide = accessor.ProgramData.Value(side);

                foreach (var program in affectedPrograms.Value(side))
                {
                    // Takes the register set named Map from the program unit and keeps it only if
                    // it is a MatrixDoubleProdRegs; SingleOrDefault throws if a program id or the
                    // Map name occurs more than once.
                    MatrixDoubleProdRegs gain =
                        hiRegs?
                            .ProgramUnits?
                            .SingleOrDefault(x => x.ProgramId == program)?
                            .ProdRegs()?
                            .SingleOrDefault(prs => string.Equals(prs.Name, "Map")) as
                            MatrixDoubleProdRegs;

                    // Only program data entries that already exist get a restore point; no entry
                    // is added for other programs.
                    if (progDataSide.TryGetValue(program, out var restore))
                    {
                        restore.GainOriginal = gain;
                    }
                }
            }
        }
        
        private void ClearGainForRestorePoint(WriteableFeedbackLimitDataAccessor accessor, Sideable<ProgramSlot[]> programs = null)
        {
            // Uses the same program resolution as SetGainForRestorePoint, so both methods address
            // the same programs for a given input.
            var affectedPrograms = GetAffectedPrograms(accessor, programs);
            foreach (var side in affectedPrograms.StrictSides())
            {
                var progDataSide = accessor.ProgramData.Value(side);

                foreach (var progId in affectedPrograms.Value(side))
                {
                    // Programs without a data entry are skipped; clearing means setting
                    // GainOriginal to null.
                    if (progDataSide.TryGetValue(progId, out var restore))
                    {
                        restore.GainOriginal = null;
                    }
                }
            }
        }

        private static Sideable<ProgramId[]> GetAffectedPrograms(WriteableFeedbackLimitDataAccessor accessor, Sideable<ProgramSlot[]> programSlots)
        {
            var programIdSides = new Sideable<Galmeria.Phoenix.BusinessLogic.ProgramId[]>();
            // Unlike SetGainForRestorePoint, this reads the system configuration without ?., so it
            // must exist here.
            var hiRegsSides = accessor.Session.HISystemConfiguration.HIProdRegs;
            if (programSlots is null) // Save gain for all available programs
            {
                // Every side of the product registers is included when no slots are given.
                foreach (var side in hiRegsSides.StrictSides())
                {
                    var programIds = hiRegsSides
                                .Value(side)
                                .ProgramUnits
                                .Select(pu => pu.ProgramId);

                    // Only these four ids count as user programs. A side with units for
                    // NormalPresumed, ProgramOne and some other id yields just the first two.
                    var userPrograms = new ProgramId[]
                        {
                            ProgramId.NormalPresumed,
                            ProgramId.ProgramOne,
                            ProgramId.ProgramTwo,
                            ProgramId.ProgramThree
                        };

                    // Take only 'user' programs, skipping system/shared
                    programIds = programIds.Where(p => userPrograms.Contains(p));

                    programIdSides.Assign(side, programIds.ToArray());
                }
            }
            else // Save restore point for specific programs
            {
                // Only sides present both in the request and in the product registers are
                // assigned; other requested sides stay unset.
                foreach (var side in programSlots.StrictSides())
                {
                    if (hiRegsSides.HasSide(side))
                    {
                        // Slots are resolved through ProgramSlotToProgramId, so Current uses the
                        // active program and an invalid slot throws ArgumentException to the
                        // caller.
                        var programIds = programSlots
                                    .Value(side)
                                    .Select(p => ProgramSlotToProgramId(accessor, p));

                        programIdSides.Assign(side, programIds.ToArray());
                    }
                }
            }

            return programIdSides;
        }

        /// <summary>
        /// Calls action for each valid side and program pair of the scope and returns how many
        /// calls completed, which CanTrim compares with its own count.
        /// </summary>
        private int IterateActionScope(FeedbackLimitDataAccessor accessor, ActionScope scope, Action<StrictSide, ProgramSlot> action)
        {
            var count = 0;
            // A null scope or a null side or program list means no pairs and a count of 0.
            if (scope?.Sides == null || scope.Programs == null)
            {
                return count;
            }

            var applySides = new List<StrictSide>();
            foreach (var side in scope.Sides)
            {
                // A repeated side is logged and skipped so its programs are not processed twice.
                if (applySides.Contains(side))
                {
                    this.Log().Error("Action scope contains the side {0} more than once -> remove it", side);
                    continue;
                }

                // A side without an instrument selection is logged and skipped.
                if (accessor.Session.InstrumentSelection == null || !accessor.Session.InstrumentSelection.HasSide(side))
                {
                    this.Log().Error("[{0}] Action scope no instrument selected -> ignore it", side);
                    continue;
                }

                applySides.Add(side);
                foreach (var progSlot in scope.Programs)
                {
                    try
                    {
                        // Resolution may throw ArgumentException, for example for Current without
                        // a fitting control state, which is caught below.
                        var progId = ProgramSlotToProgramId(accessor, progSlot);
                        // Only programs set up on this side's instrument are processed; others are
                        // logged at info level and skipped.
                        if (accessor.Session.InstrumentSelection.Value(side).Programs == null ||
                            accessor.Session.InstrumentSelection.Value(side).Programs.ProgramSetups.FirstOrDefault(progSetup => progSetup.ProgramId == progId) == null)
                        {
                            this.Log().Info("[{0}] Action scope program {1} not available -> ignore it", side, progId);
                            continue;
                        }

                        action(side, progSlot);
                        // The count grows only after the action returns normally, so a pair whose
                        // action threw ArgumentException is not counted.
                        count++;
                    }
                    catch (ArgumentException ex)
                    {
                        // Only ArgumentException is caught here, which logs it and moves on to the
                        // next program; any other exception leaves the loop and propagates to the
                        // caller.
                        this.Log().Error("[{0}] {1}", side, ex.Message);
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// True when the side's limit source is already Measured, or when Measured is an offered,
        /// enabled value of that trimmer, meaning the side could switch to it.
        /// </summary>
        private bool HasMeasuredLimit(FeedbackLimitDataAccessor accessor, StrictSide side)
        {
            var parameter = new TrimmerParameter(accessor.Session);
            var trimmers = this.trimmerEngine.GetTrimmers(parameter, new TrimmerLocator[] { this.configuration.SidesLimitSourceLocator.Value(side) });
            // Zero or several matching trimmers count as no measured limit.
            if (trimmers.Length != 1)
            {
                this.Log().Error("Unable to get trimmer {0}", this.configuration.SidesLimitSourceLocator.Value(side).ToString());
                return false;
            }

            // The trimmer values are compared as enum names, the same form ParseLimitSource reads
            // back.
            var value = LimitSourceToString(FeedbackLimitSource.Measured);
            if (trimmers[0].Value == value)
            {
                return true;
            }

            // the value can be set to the one we want
            if (trimmers[0].PossibleValues.Contains(value)
                && trimmers[0].DisabledValues.Contains(value) == false)
            {
                return true;
            }

            return false;
        }

        private bool CanDiscardMeasurement(FeedbackLimitDataAccessor accessor, StrictSide side, MeasuredLimitType type)
        {
            // Without a measured limit there is nothing to discard for either type.
            if (!this.HasMeasuredLimit(accessor, side))
            {
                return false;
            }

            // The original measurement can always be discarded once a measured limit is available.
            if (type == MeasuredLimitType.Original)
            {
                return true;
            }

            // A trimmed measurement needs a modified limit with at least one frequency; this reads
            // HiData for the side without null checks.
            var modified = accessor.HiData.Value(side).MeasuredLimitModified;
            if (modified != null
                && modified.Frequencies != null
                && modified.Frequencies.Length > 0)
            {
                return true;
            }

            return false;
        }

        private void HandleExecuteResult(WriteableFeedbackLimitDataAccessor accessor, TrimmerActionResult res, StrictSide affectedSide)
        {
            // The system configuration returned by the engine is written back for the affected
            // side first, before any event is published.
            accessor.SetSystemProdRegs(res.HISystemConfiguration, affectedSide);

            // Changed trimmers are published as their locator strings, and only when at least one
            // changed.
            if (res.ModifiedTrimmers != null && res.ModifiedTrimmers.Any())
            {
                var modifiedTrimmers = res.ModifiedTrimmers.Select(loc => loc.ToString()).ToArray();
                OnTrimmerChanged(accessor.SessionId, modifiedTrimmers);
            }

            // Groups the changed curves per side by curve type, keeping the program slots in the
            // order the result lists them. For one side, (A,P1), (A,P2), (B,P1) become A: [P1,P2]
            // and B: [P1].
            if (res.ModifiedCurves != null
                && res.ModifiedCurves.StrictSides().Any())
            {
                Sideable<ChangedResponseCurve[]> changedCurves = new Sideable<ChangedResponseCurve[]>();
                foreach (var side in res.ModifiedCurves.StrictSides())
                {
                    Dictionary<CurveType, List<ProgramSlot>> chgResCurves = new Dictionary<CurveType, List<ProgramSlot>>();
                    foreach (var curveScope in res.ModifiedCurves.Value(side))
                    {
                        if (chgResCurves.ContainsKey(curveScope.CurveType) == false)
                        {
                            chgResCurves.Add(curveScope.CurveType, new List<ProgramSlot>());
                        }

                        chgResCurves[curveScope.CurveType].Add(curveScope.Program);
                    }

                    var changed = chgResCurves.Keys.Select(ct => new ChangedResponseCurve
                    {
                        CurveType = ct,
                        Programs = chgResCurves[ct].ToArray(),
                    });

                    changedCurves.Assign(side, changed.ToArray());
                }

                // One ResponseChanged event carries the grouped curves of every side in the
                // result.
                OnResponseChanged(accessor.SessionId, changedCurves);
            }
        }

        private void OnFeedbackMeasurementOperationFailed(string fittingSessionId, string methodName, params StrictSide[] sides)
        {
            // Reports the named operation as completed for the given sides with the flag set to
            // true.
            callback?.FeedbackMeasurementOperationCompleted(fittingSessionId, methodName, sides, true);
        }

        private void OnResponseChanged(string fittingSessionId, Sideable<ChangedResponseCurve[]> chgCurves)
        {
            callback?.ResponseChanged(fittingSessionId, chgCurves);
        }

        private void OnTrimmerChanged(string fittingSessionId, string[] paths)
        {
            callback?.TrimmerChanged(fittingSessionId, paths);
        }

        private void CancelTrimming(WriteableFeedbackLimitDataAccessor accessor, StrictSide side, string fittingSessionId)
        {
            // A side without a program list has nothing to cancel.
            if (accessor.Session.InstrumentSelection.Value(side).Programs == null)
            {
                return;
            }

            foreach (var setup in accessor.Session.InstrumentSelection.Value(side).Programs.ProgramSetups)
            {
                var progSlot = setup.ProgramId.ToStandardProgramSlot();
                // Every program with a standard slot receives its own CancelModify action and
                // result handling, whether or not a trim was started on it.
                if (progSlot != ProgramSlot.None)
                {
                    GenerateLogWithContext(() => this.Log().IsInfoEnabled, (s) => this.Log().Info(s), fittingSessionId, side, progSlot, "Cancel trimming");
                    var parameter = new TrimmerParameter(accessor.Session);

                    var trimmerAction = new TrimmerAction
                    {
                        Value = ActCancelTrim,
                        Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(string.Format(CultureInfo.InvariantCulture, this.configuration.LimitActionProgramLocator, side, progSlot.ToLocatorName())),
                    };
                    var result = this.trimmerEngine.Execute(parameter, trimmerAction);
                    this.HandleExecuteResult(accessor, result, side);
                }
            }
        }

        /// <summary>
        /// The Current slot resolves to the program active in the fitting control state. Slots P1
        /// to P3 map to programs one to three and P4 to NormalPresumed; the TV, remote mic and audio
        /// input slots to their own programs.
        /// </summary>
        private static ProgramId ProgramSlotToProgramId(FeedbackLimitDataAccessor accessor, ProgramSlot slot)
        {
            // Current without a fitting control state and any slot not listed, such as None, throw
            // ArgumentException; IterateActionScope catches these, other callers do not.
            switch (slot)
            {
                case ProgramSlot.Current:
                    if (accessor.Session.FittingControlState == null)
                    {
                        throw new ArgumentException("Program slot {0} not available", slot.ToString());
                    }

                    return accessor.Session.FittingControlState.ActiveProgram;
                case ProgramSlot.P1:
                    return ProgramId.ProgramOne;
                case ProgramSlot.P2:
                    return ProgramId.ProgramTwo;
                case ProgramSlot.P3:
                    return ProgramId.ProgramThree;
                case ProgramSlot.P4:
                    return ProgramId.NormalPresumed;
                case ProgramSlot.TV:
                case ProgramSlot.RemoteMic:
                case ProgramSlot.DAIAndMic:
                case ProgramSlot.DAI:
                    return slot.ToProgramId();
                default:
                    throw new ArgumentException("Invalid program slot {0}", slot.ToString());
            }
        }

        private static FeedbackLimitSource ParseLimitSource(string source)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for names that are
            // not FeedbackLimitSource members.
            return (FeedbackLimitSource)Enum.Parse(typeof(FeedbackLimitSource), source);
        }

        private static string LimitSourceToString(FeedbackLimitSource source)
        {
            // Produces the enum member name, matching the form stored in the limit source trimmer.
            return source.ToString();
        }

        private static FeedbackLimitProgramData.ModifierStrategies ConvertTrimmingStrategy(TrimmingStrategy strategy)
        {
            // SameFitting is the only strategy mapped; any other value throws ArgumentException.
            if (strategy == TrimmingStrategy.SameFitting)
            {
                return FeedbackLimitProgramData.ModifierStrategies.SameFitting;
            }

            throw new ArgumentException("Unknown trimming strategy {0}", strategy.ToString());
        }

        /// <summary>
        /// Formats a log line prefixed with the session, side and program context; the argument
        /// lambdas run only when the level is enabled, so their values are never computed
        /// otherwise.
        /// </summary>
        private static void GenerateLogWithContext(Func<bool> fctIsEnabled, Action<string> fctLog, string fittingSessionId, StrictSide? side, ProgramSlot? program, string logMessage, params Func<object>[] args)
        {
            try
            {
                if (fctIsEnabled() == false)
                {
                    return;
                }

                // Uses the last six characters of the id, or "-" when it is null. An id ending in
                // abc123 with side S and slot P1 gives the prefix ['abc123',S,P1].
                var sessionId = fittingSessionId?.Substring(fittingSessionId.Length - 6) ?? "-";
                var pattern = $"['{sessionId}'{(side is null ? "" : "," + side)}{(program is null ? "" : "," + program.Value)}] ";

                // With no arguments passed, params supplies an empty array, not null, so this
                // branch also handles messages without placeholders.
                if (args != null)
                {
                    var argsValue = args.Select(f => f()).ToArray();
                    fctLog(string.Format(CultureInfo.InvariantCulture, pattern + logMessage, argsValue));
                }
                else
                {
                    fctLog(string.Format(CultureInfo.InvariantCulture, pattern + logMessage));
                }
            }
            catch (Exception)
            {
            }
        }

        private FeedbackLimitDataAccessor GetSessionForRead(string fittingSessionId, [CallerMemberName] string callerName = null)
        {
            // A missing session yields null after an error naming the calling member, which
            // CallerMemberName fills in.
            var session = this.sessionStorage.GetSessionForRead(fittingSessionId);
            if (session == null)
            {
                this.Log().Error(callerName + ": Session with id '" + fittingSessionId + "' does not exist.");
                return null;
            }

            // The read accessor is neither committed nor disposed by its callers.
            return FeedbackLimitDataAccessor.Create(session, this.Log());
        }

        private bool TryCreateWritableDataAccessor(string fittingSessionId, out WriteableFeedbackLimitDataAccessor feedbackLimitDataAccessor, [CallerMemberName] string callerName = null)
        {
            // Creating the writable accessor forces the lazy prescription engine; on failure the
            // out value is set to null and the calling member is logged.
            if (WriteableFeedbackLimitDataAccessor.TryCreate(fittingSessionId, this.callback, this.sessionStorage, this.prescriptionEngine.Value, this.configuration, this.queryConstantsModel, this.Log(), out feedbackLimitDataAccessor) == false)
            {
                this.Log().Error(callerName + ": Session with id '" + fittingSessionId + "' does not exist.");
                feedbackLimitDataAccessor = null;
                return false;
            }

            return true;
        }
    }
}
