/*
 * Applies feedback-limit trimmer changes to a gain matrix kept in the "Map" prod reg, dispatching
 * on the trimmer name to one of three handlers: an action-program trimmer, a modifier trimmer and
 * an anti-feedback switch. Session state lives in the trimmer definition's TemporaryData: a
 * FeedbackLimitProgramData per side and program, and a FeedbackLimitHIData per side that holds
 * measured limit spectra. StartModify snapshots "Map" into GainOriginal, legalizes the gain and
 * lets the selected modifier strategy compute its step range. Only while IsModifying is set does
 * the modifier trimmer become writable and report the strategy's values. CancelModify,
 * RestoreOriginalGain and the switch write the snapshot back into "Map"; AcceptModification only
 * ends the session.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Registered as a singleton, so the instance keeps no per-call fields and all session state
    /// travels in the arguments' TemporaryData.
    /// </summary>
    [Export("FeedbackLimitGenericTransformation", typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class FeedbackLimitGenericTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// Performs the gain and volume-control legalization steps that the action states and the
        /// anti-feedback switch request.
        /// </summary>
        private readonly FeedbackGainLegalizer feedbackGainLegalizer;
        /// <summary>
        /// Used only as input to FeedbackHelper.CalculateFeedbackLimit.
        /// </summary>
        private readonly IGainLegalizer gainLegalizer;
        /// <summary>
        /// Searched by ModifierStrategySelector.Select using the session's ModifierStrategy; the
        /// chosen strategy supplies possible values, step ranges and state changes.
        /// </summary>
        private readonly IModifierStrategy[] strategyCatalog;

        /// <summary>
        /// Injected as optional, so it can be null when no logger is registered.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public FeedbackLimitGenericTransformation(
            FeedbackGainLegalizer feedbackGainLegalizer,
            IGainLegalizer gainLegalizer,
            IModifierStrategy[] strategyCatalog,
            IQueryVariabilityModel fvmModel,
            Lazy<ILegalizerEngine> legalizer,
            [Instance(IsOptional = true)] ILogging<FeedbackLimitGenericTransformation> logging = null) : base(fvmModel, legalizer)
        {
            this.feedbackGainLegalizer = feedbackGainLegalizer;
            this.gainLegalizer = gainLegalizer;
            this.strategyCatalog = strategyCatalog;
            this.Logging = logging;
        }

        public string Name
        {
            get
            {
                return "FeedbackLimitGenericTransformation";
            }
        }

        public TrimmerTransformationType TransformationType
        {
            get
            {
                return TrimmerTransformationType.ProdRegsBased;
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        /// HandlerForTrimmers member. AntiFeedbackFMSwitch parses, but it has no getter, so it
        /// reaches the default branch and throws.
        /// </summary>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            FeedbackLimitGenericTransformation.HandlerForTrimmers handler = (FeedbackLimitGenericTransformation.HandlerForTrimmers)Enum.Parse(typeof(FeedbackLimitGenericTransformation.HandlerForTrimmers), arguments.TrimmerDefinition.Trimmer.TrimmerName);
            switch (handler)
            {
                case FeedbackLimitGenericTransformation.HandlerForTrimmers.LimitActionProgram:
                    {
                        return this.GetTrimmerActionProgram(arguments);
                    }
                case FeedbackLimitGenericTransformation.HandlerForTrimmers.LimitModifier:
                    {
                        return this.GetTrimmerModifier(arguments);
                    }
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unhandled Trimmer in this transformation: {0}", handler), nameof(arguments));
            }
        }

        /// <summary>
        /// Starts from the configured PossibleValues and replaces them with the strategy's values
        /// only when session data exists for this side and program and IsModifying is set.
        /// </summary>
        private string[] CreatePossibleStateValues(TrimmerTransformationArguments arg)
        {
            string[] possibleValues = arg.TrimmerDefinition.StringConfig.PossibleValues;
            // A null ProgramSlot is converted with the slot type's default value, so it resolves
            // to the program for that default slot.
            ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arg.TrimmerDefinition.ProgramSlot ?? default);
            if (arg.TrimmerDefinition.Side != null && FeedbackHelper.HasGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId))
            {
                FeedbackLimitProgramData sessionData = FeedbackHelper.GetGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId);
                if (sessionData.IsModifying)
                {
                    possibleValues = ModifierStrategySelector.Select(this.strategyCatalog, sessionData.ModifierStrategy, this.Log()).CreatePossibleStateValues(sessionData);
                }
            }
            // The log line shows whichever list is returned, configured or strategy-made, joined
            // with spaces.
            this.Log().Debug("[{0}] Feedback Limit Trimmer, Possible Modifier Values {1}", arg.TrimmerLocator.Side, string.Join(" ", possibleValues));
            return possibleValues;
        }

        /// <summary>
        /// Builds a string trimmer from the session. The two local functions repeat the same
        /// checks. Example: with TemporaryData null, the state is "0" and the trimmer is read-only.
        /// With a session whose IsModifying is true and ModifierState is 3, the state is "3" and
        /// the trimmer is writable.
        /// </summary>
        public TrimmerState GetTrimmerModifier(TrimmerTransformationArguments arg)
        {
            bool IsReadOnly()
            {
                if (arg.TrimmerDefinition.TemporaryData == null)
                {
                    return true;
                }
                ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arg.TrimmerDefinition.ProgramSlot ?? default);
                if (arg.TrimmerDefinition.Side == null || !FeedbackHelper.HasGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId))
                {
                    return true;
                }
                if (!FeedbackHelper.GetGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId).IsModifying)
                {
                    return true;
                }
                return false;
            }

            string GetCurrentState()
            {
                if (arg.TrimmerDefinition.TemporaryData == null)
                {
                    return "0";
                }
                ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arg.TrimmerDefinition.ProgramSlot ?? default);
                if (arg.TrimmerDefinition.Side == null || !FeedbackHelper.HasGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId))
                {
                    return "0";
                }
                FeedbackLimitProgramData sessionData = FeedbackHelper.GetGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId);
                if (!sessionData.IsModifying)
                {
                    return "0";
                }
                // Invariant culture keeps the state string independent of the machine locale, so
                // it matches the strategy-made possible values.
                return sessionData.ModifierState.ToString(CultureInfo.InvariantCulture);
            }
            TrimmerState result = arg.CreateDefaultStringTrimmer(GetCurrentState());
            result.TrimmerValue.IsReadOnly = IsReadOnly();
            result.TrimmerValue.PossibleValues = CreatePossibleStateValues(arg);
            return result;
        }

        /// <summary>
        /// Shows the first configured value, or null when the list is empty. The trimmer is
        /// read-only only when TemporaryData is null, because the actions below need it for session
        /// data.
        /// </summary>
        public TrimmerState GetTrimmerActionProgram(TrimmerTransformationArguments arguments)
        {
            TrimmerState stringTrimmer = arguments.CreateDefaultStringTrimmer(arguments.TrimmerDefinition.StringConfig.PossibleValues.FirstOrDefault());
            stringTrimmer.TrimmerValue.IsReadOnly = (arguments.TrimmerDefinition.TemporaryData == null);
            return stringTrimmer;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            bool hasChanged = false;
            string trimmerName = arguments.TrimmerDefinition.Trimmer.TrimmerName;
            FeedbackLimitGenericTransformation.HandlerForTrimmers handler = (FeedbackLimitGenericTransformation.HandlerForTrimmers)Enum.Parse(typeof(FeedbackLimitGenericTransformation.HandlerForTrimmers), trimmerName);
            // The feedback limit is recalculated and stored before either of these handlers runs.
            // The modifier strategy and the switch logic therefore work on a limit that matches
            // the current arguments.
            if (handler == FeedbackLimitGenericTransformation.HandlerForTrimmers.LimitModifier || handler == FeedbackLimitGenericTransformation.HandlerForTrimmers.AntiFeedbackFMSwitch)
            {
                double[] feedbackLimit = FeedbackHelper.CalculateFeedbackLimit(this.gainLegalizer, arguments);
                FeedbackHelper.SetFeedbackLimit(feedbackLimit, arguments);
            }
            switch (handler)
            {
                case FeedbackLimitGenericTransformation.HandlerForTrimmers.LimitActionProgram:
                    {
                        return this.ExecuteTheActionProgramTrimmer(arguments);
                    }
                case FeedbackLimitGenericTransformation.HandlerForTrimmers.LimitModifier:
                    {
                        ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arguments.TrimmerDefinition.ProgramSlot ?? default);
                        // Without session data for this side and program, a modifier change is
                        // ignored and false is returned.
                        if (!FeedbackHelper.HasGenericDataObject<FeedbackLimitProgramData>(arguments.TrimmerDefinition.TemporaryData, arguments.TrimmerDefinition.Side.Value, currentProgId))
                        {
                            return hasChanged;
                        }
                        FeedbackLimitProgramData sessionData = FeedbackHelper.GetGenericDataObject<FeedbackLimitProgramData>(arguments.TrimmerDefinition.TemporaryData, arguments.TrimmerDefinition.Side.Value, currentProgId);
                        // Outside a modify session, modifier changes are dropped even though the
                        // feedback limit above has already been rewritten.
                        if (sessionData.IsModifying)
                        {
                            hasChanged |= ModifierStrategySelector.Select(this.strategyCatalog, sessionData.ModifierStrategy, this.Log()).DoStateChange(arguments);
                        }
                        return hasChanged;
                    }
                case FeedbackLimitGenericTransformation.HandlerForTrimmers.AntiFeedbackFMSwitch:
                    {
                        return this.ExecuteAntiFeedbackSwitch(arguments);
                    }
            }
            // Each enum case returns, so this is reached only when Enum.Parse accepts a numeric
            // name outside the defined members, for example "7".
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "UnHandled Trimmer in this transformation: {0}", handler), nameof(arguments));
        }

        /// <summary>
        /// Parses the requested action value into State and runs it. The result tells whether prod
        /// regs or session data changed. RecalculateVolumeControl and a completed StartModify
        /// always report a change; the legalize states report what the legalizer returns.
        /// </summary>
        private bool ExecuteTheActionProgramTrimmer(TrimmerChangeArguments arg)
        {
            bool hasChanged = false;
            TrimmerAction trimmerAccion = arg.TrimmerChangeAction;
            ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arg.TrimmerDefinition.ProgramSlot ?? default);
            FeedbackLimitGenericTransformation.State state = (FeedbackLimitGenericTransformation.State)Enum.Parse(typeof(FeedbackLimitGenericTransformation.State), trimmerAccion.Value);
            switch (state)
            {
                case FeedbackLimitGenericTransformation.State.RecalculateVolumeControl:
                    this.feedbackGainLegalizer.LegalizeVolumeControl(arg);
                    hasChanged = true;
                    break;
                // The two legalize states differ only in limitGainByPreviousGainState. False
                // legalizes against the feedback limit alone; true also keeps the gain from rising
                // above its previous state.
                case FeedbackLimitGenericTransformation.State.LegalizeWithFoigLimit:
                    hasChanged |= this.feedbackGainLegalizer.LegalizeGainAndVolumeControl(arg, limitGainByPreviousGainState: false);
                    break;
                case FeedbackLimitGenericTransformation.State.ReduceGainToCurrent:
                    hasChanged |= this.feedbackGainLegalizer.LegalizeGainAndVolumeControl(arg, limitGainByPreviousGainState: true);
                    break;
                // The first StartModify snapshots "Map" into GainOriginal. A repeated StartModify,
                // including one issued by the anti-feedback switch, first writes the snapshot
                // back. Legalization therefore always starts from the pre-session gain rather than
                // compounding earlier modifications.
                case FeedbackLimitGenericTransformation.State.StartModify:
                    {
                        FeedbackLimitProgramData sessionData = null;
                        if (!this.TryGetSessionData(arg, currentProgId, trimmerAccion, ref sessionData))
                        {
                            return false;
                        }
                        if (!sessionData.IsModifying)
                        {
                            // A null copy of the "Map" prod reg raises ArgumentException naming
                            // the expected MatrixDoubleProdRegs type.
                            MatrixDoubleProdRegs originalGain = arg.GetProdReg<MatrixDoubleProdRegs>("Map").Copy() ?? throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Wrong prod reg type. {0} is expected", typeof(MatrixDoubleProdRegs)), "arg");
                            sessionData.GainOriginal = originalGain;
                        }
                        else
                        {
                            MatrixDoubleProdRegs originalGain = sessionData.GainOriginal.Copy();
                            arg.GetProdReg<MatrixDoubleProdRegs>("Map").Value = originalGain.Value;
                        }
                        // The order matters: legalize first, then mark the session active, then
                        // let the strategy derive ModifierStateMin and ModifierStateMax from the
                        // legalized "Map". Steps computed before legalization would describe a
                        // gain that no longer exists.
                        this.feedbackGainLegalizer.LegalizeGainAndVolumeControl(arg, limitGainByPreviousGainState: true);
                        sessionData.IsModifying = true;
                        MatrixDoubleProdRegs newModifierGain = arg.GetProdReg<MatrixDoubleProdRegs>("Map");
                        ModifierStrategySelector.Select(this.strategyCatalog, sessionData.ModifierStrategy, this.Log()).CalcPossibleDeltaSteps(sessionData, newModifierGain);
                        this.Log().Debug("[{0}], FeedbackLimitTrimmer-StartModify, ModifierStateMin: {1}, ModifierStateMax: {2}", trimmerAccion.Locator.Side.Value, sessionData.ModifierStateMin, sessionData.ModifierStateMax);
                        // MeasuredLimitModified is created as an empty spectrum if missing. Its
                        // Values are then set from MeasuredLimitOriginal, so each session starts
                        // with the modified limit equal to the measured one.
                        if (FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value).MeasuredLimitModified == null)
                        {
                            FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value).MeasuredLimitModified = new Spectrum
                            {
                                Frequencies = Array.Empty<double>(),
                                Values = Array.Empty<double>()
                            };
                        }
                        FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value).MeasuredLimitModified.Values = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value).MeasuredLimitOriginal.Values;
                        hasChanged = true;
                        break;
                    }
                // Only an active session is undone. "Map" gets the snapshot back, the modified
                // limit is dropped, volume control is re-legalized and the three modifier states
                // return to 0. Without an active session, nothing changes and false is returned.
                case FeedbackLimitGenericTransformation.State.CancelModify:
                    {
                        FeedbackLimitProgramData sessionData = null;
                        if (!this.TryGetSessionData(arg, currentProgId, trimmerAccion, ref sessionData))
                        {
                            return false;
                        }
                        if (sessionData.IsModifying)
                        {
                            MatrixDoubleProdRegs originalGain = sessionData.GainOriginal.Copy();
                            arg.GetProdReg<MatrixDoubleProdRegs>("Map").Value = originalGain.Value;
                            FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value).MeasuredLimitModified = null;
                            this.feedbackGainLegalizer.LegalizeVolumeControl(arg);
                            sessionData.ModifierStateMax = 0;
                            sessionData.ModifierStateMin = 0;
                            sessionData.ModifierState = 0;
                            sessionData.IsModifying = false;
                            hasChanged = true;
                        }
                        break;
                    }
                // Keeps the current "Map" and only clears IsModifying. GainOriginal stays stored,
                // so RestoreOriginalGain can still return to the pre-session gain afterwards.
                case FeedbackLimitGenericTransformation.State.AcceptModification:
                    {
                        FeedbackLimitProgramData sessionData = null;
                        if (!this.TryGetSessionData(arg, currentProgId, trimmerAccion, ref sessionData))
                        {
                            return false;
                        }
                        if (sessionData.IsModifying)
                        {
                            sessionData.IsModifying = false;
                            hasChanged = true;
                        }
                        break;
                    }
                // Temporarily puts MeasuredLimitModified in place of GainLimitFor0dBLoopgain,
                // recalculates the feedback limit and legalizes the gain against it. It then
                // restores both saved prod regs and re-legalizes volume control, so only the "Map"
                // gain keeps the effect of the modified limit.
                case FeedbackLimitGenericTransformation.State.ReduceGainToModified:
                    {
                        Spectrum originalTsiDataGain = FeedbackHelper.ProdRegsToSpectrum(arg.GetProdReg<VectorDoubleProdRegs>("GainLimitFor0dBLoopgain").Copy());
                        // FeedbackLimit may be absent, in which case null is saved and later
                        // passed back to SetFeedbackLimit.
                        VectorDoubleProdRegs originalFeedbackLimitData = arg.GetProdReg<VectorDoubleProdRegs>("FeedbackLimit")?.Copy();
                        FeedbackLimitHIData hiData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value);
                        // A null or empty modified limit skips the whole swap, logs a warning and
                        // reports no change.
                        if (hiData.MeasuredLimitModified != null && hiData.MeasuredLimitModified.Values.Any())
                        {
                            FeedbackHelper.SetGainLimitFor0dBLoopgain(hiData.MeasuredLimitModified, arg);
                            double[] feedbackLimit = FeedbackHelper.CalculateFeedbackLimit(this.gainLegalizer, arg);
                            FeedbackHelper.SetFeedbackLimit(feedbackLimit, arg);
                            this.feedbackGainLegalizer.LegalizeGain(arg);
                            FeedbackHelper.SetGainLimitFor0dBLoopgain(originalTsiDataGain, arg);
                            FeedbackHelper.SetFeedbackLimit(originalFeedbackLimitData?.Value, arg);
                            this.feedbackGainLegalizer.LegalizeVolumeControl(arg);
                            hasChanged = true;
                        }
                        else
                        {
                            this.Log().Warn("ExecuteTheActionProgramTrimmer::ReduceGainToModified MeasuredLimitModified is empty -> no legalizing");
                        }
                        break;
                    }
                case FeedbackLimitGenericTransformation.State.RestoreOriginalGain:
                    // Delegates to ExecuteRestoreGainTrimmer, which parses the action value again.
                    return this.ExecuteRestoreGainTrimmer(arg);
                default:
                    // Reached only for a numeric action value that Enum.Parse maps outside the
                    // defined State members. Unknown names already throw in Enum.Parse.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Value is not in possible values collection {0} ", state), nameof(arg));
            }
            return hasChanged;
        }

        /// <summary>
        /// Looks up the session data for this side and program. When none exists, it logs an error
        /// and returns false without touching sessionData, so callers keep their null. Side.Value
        /// throws InvalidOperationException when Side is null.
        /// </summary>
        private bool TryGetSessionData(TrimmerTransformationArguments arg, ProgramId currentProgId, TrimmerAction action, ref FeedbackLimitProgramData sessionData)
        {
            if (!FeedbackHelper.HasGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId))
            {
                this.Log().Error("[{0}], No session data {1} @prog {2}", action.Locator.Side.Value, action.Value, currentProgId);
                return false;
            }
            sessionData = FeedbackHelper.GetGenericDataObject<FeedbackLimitProgramData>(arg.TrimmerDefinition.TemporaryData, arg.TrimmerDefinition.Side.Value, currentProgId);
            return true;
        }

        /// <summary>
        /// While a session is active, the switch reruns StartModify, which restores the snapshot,
        /// re-legalizes and recomputes the step range. Otherwise it writes back any snapshot, drops
        /// the modified limit and legalizes gain and volume control. Either way, the caller's
        /// action value and possible values are put back at the end.
        /// </summary>
        private bool ExecuteAntiFeedbackSwitch(TrimmerChangeArguments arguments)
        {
            bool hasChanged = false;
            TrimmerAction trimmerAccion = arguments.TrimmerChangeAction;
            ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arguments.TrimmerDefinition.ProgramSlot ?? default);
            string orgValue = arguments.TrimmerChangeAction.Value;
            string[] orgPossibleStateFMSwitch = arguments.TrimmerDefinition.StringConfig.PossibleValues;
            FeedbackLimitProgramData sessionData = null;
            bool isModifying = false;
            // When no session exists, TryGetSessionData logs an error, and the else branch below
            // logs it again.
            if (this.TryGetSessionData(arguments, currentProgId, trimmerAccion, ref sessionData))
            {
                isModifying = sessionData?.IsModifying ?? false;
            }
            this.Log().Debug("AntiFeedback switch changed to {0}, {1}modification active", trimmerAccion.Value, isModifying ? "" : "no ");
            if (isModifying)
            {
                // ExecuteTheActionProgramTrimmer reads its state from the action value, so the
                // value is rewritten to StartModify. The possible values are narrowed to that
                // single value for the duration of the call.
                arguments.TrimmerChangeAction.Value = FeedbackLimitGenericTransformation.State.StartModify.ToString();
                arguments.TrimmerDefinition.StringConfig.PossibleValues = new[] { arguments.TrimmerChangeAction.Value };
                hasChanged |= this.ExecuteTheActionProgramTrimmer(arguments);
                this.Log().Debug(" -> modification restarted");
            }
            else
            {
                // Reset so a failed second lookup cannot leave the earlier result in use.
                sessionData = null;
                if (this.TryGetSessionData(arguments, currentProgId, trimmerAccion, ref sessionData))
                {
                    MatrixDoubleProdRegs originalGain = sessionData.GainOriginal?.Copy();
                    if (originalGain != null)
                    {
                        arguments.GetProdReg<MatrixDoubleProdRegs>("Map").Value = originalGain.Value;
                        FeedbackLimitHIData hiData = FeedbackHelper.GetGenericDataObject<FeedbackLimitHIData>(arguments.TrimmerDefinition.TemporaryData, arguments.TrimmerDefinition.Side.Value);
                        // The null check guards the case where no FeedbackLimitHIData is returned
                        // for this side.
                        if (hiData != null)
                        {
                            hiData.MeasuredLimitModified = null;
                        }
                    }
                    else
                    {
                        this.Log().Debug(" -> No backup gain found for FeedbackLimit transformation.");
                    }
                }
                // Runs whether or not a snapshot was found, so gain is legalized against the
                // freshly stored feedback limit in every non-modifying case.
                hasChanged |= this.feedbackGainLegalizer.LegalizeGainAndVolumeControl(arguments, limitGainByPreviousGainState: true);
                this.Log().Debug(" -> gain legalized {0}", hasChanged ? "with change" : "without change");
            }
            // Restores the values changed at 322 so callers see their own action and configuration
            // unchanged.
            arguments.TrimmerChangeAction.Value = orgValue;
            arguments.TrimmerDefinition.StringConfig.PossibleValues = orgPossibleStateFMSwitch;
            return hasChanged;
        }

        /// <summary>
        /// Returns false for a null argument, a null action, an action other than
        /// RestoreOriginalGain, missing session data or a missing snapshot. Otherwise it writes the
        /// snapshot back into "Map", re-legalizes volume control and returns true. IsModifying is
        /// left as it is.
        /// </summary>
        private bool ExecuteRestoreGainTrimmer(TrimmerChangeArguments arg)
        {
            TrimmerAction trimmerAccion = arg?.TrimmerChangeAction;
            if (trimmerAccion != null)
            {
                if ((FeedbackLimitGenericTransformation.State)Enum.Parse(typeof(FeedbackLimitGenericTransformation.State), trimmerAccion.Value) != FeedbackLimitGenericTransformation.State.RestoreOriginalGain)
                {
                    return false;
                }
                ProgramId currentProgId = ProdRegsUtil.ProgramSlotToProgramId(arg.TrimmerDefinition.ProgramSlot ?? default);
                FeedbackLimitProgramData sessionData = null;
                if (!this.TryGetSessionData(arg, currentProgId, trimmerAccion, ref sessionData))
                {
                    return false;
                }
                MatrixDoubleProdRegs originalGain = sessionData.GainOriginal?.Copy();
                if (originalGain == null)
                {
                    return false;
                }
                arg.GetProdReg<MatrixDoubleProdRegs>("Map").Value = originalGain.Value;
                this.feedbackGainLegalizer.LegalizeVolumeControl(arg);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Member names must match TrimmerName exactly, because GetTrimmer and Execute parse that
        /// name case-sensitively.
        /// </summary>
        public enum HandlerForTrimmers
        {
            LimitActionProgram,
            LimitModifier,
            AntiFeedbackFMSwitch
        }

        /// <summary>
        /// Values of the action-program trimmer. Each name must equal the incoming action value
        /// string that ExecuteTheActionProgramTrimmer and ExecuteRestoreGainTrimmer parse.
        /// </summary>
        private enum State
        {
            StartModify,
            CancelModify,
            AcceptModification,
            LegalizeWithFoigLimit,
            ReduceGainToCurrent,
            ReduceGainToModified,
            RestoreOriginalGain,
            RecalculateVolumeControl
        }
    }
}
