/*
 * Executes one trimmer action: it resolves the configuration for the parameter, applies read-only
 * and restriction checks, runs the named transformation, and then runs the trimmer's validation.
 * It reports the trimmers whose registers changed and the response curves that are affected. When
 * the action's program slot is a base slot for the current linking state, the private
 * ExecuteAction is run again for each linked program slot, and those results are merged into the
 * first one without duplicates. The configurationFacade field is set at the start of every public
 * call and is read later by GetAffectedProgramSlots, so linked-program processing depends on that
 * call having run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ExecuteAccessArguments;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerAccess;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ActionExecute;

[Export(typeof(ITrimmerActionExecutor), IsSingleton = true)]
internal class TrimmerActionExecutor : ILoggable, ITrimmerActionExecutor {
    private readonly Lazy<ITrimmerTransformation>[] transformations;
    private readonly Lazy<ITrimmersValidation>[] validations;
    private readonly ITrimmerStateAccessor trimmerAccessor;
    private readonly ITrimmerUtilities utilities;
    private readonly IConfigurationFacadeFactory configurationFactory;
    /// <summary>
    /// Reassigned on every public ExecuteAction call and read by GetAffectedProgramSlots. Because
    /// the class is exported as a singleton, it always holds the facade of the most recent call.
    /// </summary>
    private IConfigurationFacade configurationFacade;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public TrimmerActionExecutor(Lazy<ITrimmerTransformation>[] transformations,
        Lazy<ITrimmersValidation>[] validations, ITrimmerStateAccessor trimmerAccessor,
        ITrimmerUtilities utilities, IConfigurationFacadeFactory configurationFactory,
        [Instance(IsOptional = true)] ILogging<TrimmerActionExecutor> logging = null) {
        Logging = logging;
        this.transformations = transformations;
        this.validations = validations;
        this.trimmerAccessor = trimmerAccessor;
        this.utilities = utilities;
        this.configurationFactory = configurationFactory;
    }

    /// <summary>
    /// Executes the action thereby setting all referecing trimmers to the new values.
    /// </summary>
    /// <param name="action">The action.</param>
    /// <param name="parameter">The parameter.</param>
    /// <returns>Returns all trimmer references and whether the transformation was successful.</returns>
    public ExecuteActionReturnValues ExecuteAction(object action, TrimmerParameter parameter) {
        // This has to come first: the arguments built below and the later program-linking lookup
        // both use this facade.
        configurationFacade = configurationFactory.GetConfigurationFacade(parameter);

        ExecuteActionArguments arguments = new ExecuteActionArguments(action, configurationFacade, parameter,
            Logging, trimmerAccessor, parameter.TemporaryData, utilities);

        ReadOnlyTrimmerRules rules = configurationFacade.GetReadOnlyTrimmerRules();
        // When IgnoreReadOnlyRules is set, this check and the one in the private overload are both
        // skipped; otherwise a read-only trimmer returns an empty result and nothing is changed.
        if (!parameter.IgnoreReadOnlyRules && rules.IsReadOnly(arguments.Locator, arguments.TrimmerChangeArguments.TrimmerDefinition)) {
            (this as ILoggable).Log().Error("Execute: read only trimmer ignore: {0}", arguments.Locator.Name);
            return new ExecuteActionReturnValues();
        }

        // Runs the action on the original locator; this result is the one returned, and any
        // linked-program results are merged into it.
        var returnValue = ExecuteAction(arguments, parameter.IgnoreReadOnlyRules);

        // Only InvalidOperationException is caught, which is what Single, First and Nullable.Value
        // throw during the linking lookup. A linking failure is logged, and the main result is
        // still returned.
        try {
            // Takes the program count from the Left registers, or from Right when Left is null; it
            // limits which linked slots are processed.
            var programCount = (parameter.HISystemConfiguration.HIProdRegs.Left ?? parameter.HISystemConfiguration.HIProdRegs.Right).ProgramUnits.Length;
            var executeActionReturnValues = this.ProcessLinkedPrograms(parameter.AreProgramsLinked, arguments, programCount);
            foreach (var retVal in executeActionReturnValues) {
                foreach (var modifiedTrimmerLocator in retVal.ModifiedTrimmers) {
                    // Adds each linked result's trimmers, skipping any already present.
                    if (!returnValue.ModifiedTrimmers.Contains(modifiedTrimmerLocator)) {
                        returnValue.ModifiedTrimmers.Add(modifiedTrimmerLocator);
                    }
                }

                // Merges curve scopes side by side, again skipping scopes already present.
                foreach (var side in retVal.ModifiedCurves.StrictSides()) {
                    foreach (var modifiedCurve in retVal.ModifiedCurves.Value(side)) {
                        if (!returnValue.ModifiedCurves.Value(side).Contains(modifiedCurve)) {
                            returnValue.ModifiedCurves.Value(side).Add(modifiedCurve);
                        }
                    }
                }
            }
        }
        catch (InvalidOperationException exception) {
            (this as ILoggable).Log().Error(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "Program linking processing failed for trimmer action with locator {0}.",
                    arguments.Locator),
                exception);
        }

        return returnValue;
    }

    /// <summary>
    /// Executes the action thereby setting all referecing trimmers to the new values.
    /// </summary>
    /// <param name="arguments">Arguments used to get information about the TrimmerDefinition, TrimmerChangeArguments and other stuff used in the function.</param>
    /// <param name="ignoreReadOnlyRules">Arguments to ignore read only rules,Default value is false</param>
    /// <returns>Returns all trimmer references and whether the transformation was successful.</returns>
    /// <exception cref="ArgumentException">Thrown if transformation is not completely specified.</exception>
    private ExecuteActionReturnValues ExecuteAction(ExecuteActionArguments arguments, bool ignoreReadOnlyRules = false) {
        // The sensor times the whole execution, including validation and the related-trimmer
        // lookup, and is disposed on every return path.
        using (var sensor = ((ISensorLogging)(this as ILoggable).Log()).CreatePerformanceSensor("TrimmerEngineImplementation", "ExecuteAction:" + arguments.Locator.Name)) {
            var returnValue = new ExecuteActionReturnValues();

            // An applicable restriction or an empty configuration entry ends execution with an
            // empty result, so not even the locator itself is reported as modified.
            if (arguments.Config.RestrictionApplicable(arguments.TrimmerDefinition, arguments.RestrictionArguments)) {
                return returnValue;
            }

            if (arguments.Config.IsEmpty(arguments.TrimmerDefinition, arguments.RestrictionArguments)) {
                return returnValue;
            }

            // Linked-program replays call this overload without the flag, so read-only rules
            // always apply to them.
            if (!ignoreReadOnlyRules) {
                if (arguments.TrimmerDefinition.Trimmer.IsReadOnly || arguments.Config.IsReadOnly(arguments.TrimmerDefinition, arguments.RestrictionArguments)) {
                    (this as ILoggable).Log().Error("Execute: read only trimmer ignore: {0}", arguments.Locator.Name);
                    return returnValue;
                }
            }

            // FindTransformation throws InvalidOperationException when no imported transformation
            // has the trimmer's transformation name.
            var transformation = FindTransformation(arguments.TrimmerDefinition.Trimmer.Transformation);
            var changeArguments = arguments.TrimmerChangeArguments;

            bool executionResult = false;
            // A ProdRegsBased transformation runs only when there is at least one accessible
            // register. Any other type except Dummy is logged and leaves executionResult false, so
            // nothing is reported.
            bool customTransformation = transformation.TransformationType == TrimmerTransformationType.ProdRegsBased && changeArguments.AccessibleProdRegs != null &&
                                        changeArguments.AccessibleProdRegs.Count > 0;
            ProdRegsValue[] changeRelatedProdRegs = Array.Empty<ProdRegsValue>();
            ProdRegsValue[] validationRelatedProdRegs = Array.Empty<ProdRegsValue>();
            if (customTransformation || transformation.TransformationType == TrimmerTransformationType.Dummy) {
                if (!changeArguments.IsValid(out string reason)) {
                    // Invalid change arguments throw only when the definition has at least one
                    // side that is not shadow-calculated; when every side is shadow-calculated,
                    // the failure is logged and ignored.
                    if (changeArguments.TrimmerDefinition.NonShadowCalculatedSides.Any()) {
                        throw new ArgumentException(reason);
                    }
                    else {
                        (this as ILoggable).Log().Info("Changing trimmer on shadow side failed ({0}). Ignoring.", reason);
                        return returnValue;
                    }
                }

                // Deep copies are taken before Execute, so the untouched values can be compared
                // afterwards to find the registers the transformation changed.
                changeRelatedProdRegs = changeArguments.AccessibleProdRegs.Select(x => x.DeepCopy()).ToArray();
                executionResult = transformation.Execute(changeArguments);
            }
            else {
                (this as ILoggable).Log().Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Could not change trimmer value for locator {0}",
                        arguments.Locator));
            }

            if (executionResult) {
                HashSet<TrimmerLocator> relatedLocators = new HashSet<TrimmerLocator>();
                if (!string.IsNullOrEmpty(arguments.TrimmerDefinition.Trimmer.Validation)) {
                    // Single needs exactly one validation with the configured name; no match or a
                    // duplicate name throws InvalidOperationException.
                    var trimmerValidation = validations.Single(lazy => lazy.Value != null && lazy.Value.Name == arguments.TrimmerDefinition.Trimmer.Validation).Value;
                    // This snapshot is taken before ValidateTrimmers, so register changes made by
                    // the validation itself can be detected.
                    validationRelatedProdRegs = arguments.TrimmerValidateArguments.AccessibleProdRegs.Select(x => x.DeepCopy()).ToArray();
                    relatedLocators.UnionWith(trimmerValidation.ValidateTrimmers(arguments.TrimmerValidateArguments));
                }

                // Get the changed prod regs
                var changedProdRegs = GetChangedProdRegs(changeRelatedProdRegs, changeArguments.AccessibleProdRegs);
                // Same comparison as GetChangedProdRegs, but against the validation snapshot.
                var changedProdRegsDueValidation = validationRelatedProdRegs.Where(
                    original => !FindProdReg(arguments.TrimmerValidateArguments.AccessibleProdRegs, original)
                        .ValueEquals(original))
                    .ToArray();

                // Once the transformation succeeded, the executed locator is reported even if no
                // register value changed.
                returnValue.ModifiedTrimmers.Add(arguments.Locator);
                if (changedProdRegs.Any() || changedProdRegsDueValidation.Any()) {
                    var changedProdRegValues = changedProdRegs.Concat(changedProdRegsDueValidation).Distinct().ToArray();
                    // For a sided change, related adjustments are looked up once per side that has
                    // changed registers; a register without a side is counted for every side. For
                    // example, changes on Left plus one unsided register give one lookup for Left,
                    // which includes the unsided register; unsided registers alone give one
                    // lookup without a side.
                    if (arguments.Locator.Side.HasValue) {
                        foreach (var side in changedProdRegValues.Select(x =>
                            x.Locator.Side).Where(s => s.HasValue).Distinct().DefaultIfEmpty()) {
                            // The locator is re-sided to each changed side, which can differ from
                            // the executed locator's own side.
                            TrimmerLocator locator = arguments.Locator
                                .CloneWithSide(side);
                            var tmpChangedProdRegValues = changedProdRegValues
                                .Where(
                                    x => !x.Locator.Side.HasValue || x.Locator.Side == side)
                                .ToArray();
                            var tmpRelatedTrimmers = arguments.GetRelatedTrimmers(
                                tmpChangedProdRegValues,
                                locator);
                            relatedLocators.UnionWith(tmpRelatedTrimmers);
                        }
                    }
                    else {

                        // With an unsided locator, every changed register goes into one lookup,
                        // and no locator is passed.
                        IEnumerable<TrimmerLocator> locators =
                            arguments.GetRelatedTrimmers(changedProdRegValues.ToArray(), null);
                        relatedLocators.UnionWith(locators);
                    }
                }


                // Related trimmers come from both the validation and the register-based lookup.
                returnValue.ModifiedTrimmers.UnionWith(relatedLocators);

                ComputeAffectedCurves(arguments, returnValue);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Returns the snapshot entries whose current counterpart, matched by FindProdReg, no longer
    /// equals them in value. The returned values are therefore the values before the change. For
    /// example, snapshots A=1 and B=2 with current values A=1 and B=3 give [B=2].
    /// </summary>
    private static ProdRegsValue[] GetChangedProdRegs(ProdRegsValue[] originalAccessibleProdRegs, List<ProdRegsValue> accessibleProdRegs) {
        var changedProdRegs = originalAccessibleProdRegs.Where(
                original => !FindProdReg(accessibleProdRegs, original)
                    .ValueEquals(original))
            .ToArray();
        return changedProdRegs;
    }

    private static ProdRegsValue FindProdReg(List<ProdRegsValue> list, ProdRegsValue copy) {
        // Matching uses unit, name, side and program ID. If the transformation removed a register
        // or created a duplicate, Single throws InvalidOperationException here.
        return list.Single(
            x => x.Locator.Unit == copy.Locator.Unit &&
                 x.Locator.Name == copy.Locator.Name &&
                 x.Locator.Side == copy.Locator.Side &&
                 x.Locator.ProgramId == copy.Locator.ProgramId);
    }

    /// <summary>
    /// Adds a curve scope for each affected curve type, program slot and side to returnValue.
    /// </summary>
    private static void ComputeAffectedCurves(ExecuteActionArguments arguments, ExecuteActionReturnValues returnValue) {
        var affectedCurves = arguments.TrimmerDefinition.Trimmer.AffectedCurves;
        if (affectedCurves == null || !affectedCurves.Any()) {
            return;
        }
        TrimmerLocator locator = arguments.Locator;
        Sideable<InstrumentSelectionData> instrumentSelection = arguments.TrimmerChangeArguments.TrimmerDefinition.InstrumentSelectionData;
        // Starts from every side in the instrument selection; an unsided locator keeps them all.
        var affectedSides = instrumentSelection.StrictSides().AsEnumerable().ToList();
        if (locator.Side.HasValue) {
            // A sided locator drops the opposite side, so only its own side can remain.
            affectedSides.Remove(locator.Side.Value.Flip());
        }

        foreach (var side in affectedSides) {
            var affectedProgramSlots = new List<ProgramSlot>();
            // An HI-program locator affects only its own slot. Otherwise every program setup on
            // that side whose ID maps to a defined standard slot is affected.
            if (locator.IsHiProgram()) {
                affectedProgramSlots.Add(arguments.Locator.ProgramSlot.Value);
            }
            else {
                var data = instrumentSelection.Value(side);
                affectedProgramSlots.AddRange(
                    data.Programs.ProgramSetups.Select(programSetup => programSetup.ProgramId.ToStandardProgramSlot())
                        .Where(ProdRegsUtil.ProgramSlotDefined()));
            }

            // Builds one scope per curve type and slot; for example, 2 curve types and 3 slots
            // give 6 scopes on that side.
            foreach (var curveType in affectedCurves) {
                foreach (var programSlot in affectedProgramSlots) {
                    var scope = new ResponseCurveScope {
                        CurveType = curveType,
                        Program = programSlot
                    };
                    returnValue.ModifiedCurves.Value(side).Add(scope);
                }
            }
        }
    }

    /// <summary>
    /// Returns one result per linked program slot that was executed, or an empty array when nothing
    /// is linked.
    /// </summary>
    private ExecuteActionReturnValues[] ProcessLinkedPrograms(bool programsAreLinked, ExecuteActionArguments arguments, int programCount) {
        var affectedProgramSlots = this.GetAffectedProgramSlots(programsAreLinked, arguments.Locator, arguments.TrimmerDefinition);
        // Combines the slots from both sides into one distinct list, so each slot is executed once
        // even when both sides link it.
        var overallAffectedProgramSlots = affectedProgramSlots.AsEnumerable().SelectMany(item => item).Distinct().ToArray();

        if (!overallAffectedProgramSlots.Any()) {
            return Array.Empty<ExecuteActionReturnValues>();
        }

        var executeActionReturnValues = new List<ExecuteActionReturnValues>();
        // This point is reached only when the definition has a program slot. A locator without one
        // throws InvalidOperationException here, and the caller catches it.
        var originalProgramSlot = arguments.Locator.ProgramSlot.Value;
        foreach (var programSlot in overallAffectedProgramSlots) {
            // This uses break, not continue, so every slot after the first one beyond the program
            // count is skipped as well. For example, with 3 programs, IDs 0 to 2 run and the first
            // slot mapping to ID 3 stops the loop.
            if ((int)ProdRegsUtil.ProgramSlotToProgramId(programSlot) > programCount - 1) {
                break;
            }

            // The original slot is skipped because the caller has already executed it.
            if (programSlot != originalProgramSlot) {
                var locator = arguments.Locator.CloneWithProgram(programSlot);
                List<StrictSide> affectedSides = new();
                // Collects only the sides whose linked slots include this slot, so a slot linked
                // only on Left is replayed on Left only.
                foreach (var side in affectedProgramSlots.StrictSides()) {
                    if (affectedProgramSlots.Value(side).Contains(programSlot)) {
                        affectedSides.Add(side);
                    }
                }

                var changedProgramArguments = arguments.GetExecuteActionArgumentsForProgramLinking(
                    locator,
                    affectedSides.ToArray(),
                    this.configurationFactory);

                // A read-only linked program is skipped here without the error log that the
                // private overload would write for it.
                if (!changedProgramArguments.TrimmerDefinition.Trimmer.IsReadOnly &&
                    !changedProgramArguments.Config.IsReadOnly(changedProgramArguments.TrimmerDefinition, changedProgramArguments.RestrictionArguments)) {
                    // The private overload does not process linked programs, so replays never
                    // cascade into further linking.
                    executeActionReturnValues.Add(this.ExecuteAction(changedProgramArguments));
                }
            }
        }

        return executeActionReturnValues.ToArray();
    }

    /// <summary>
    /// Returns an empty Sideable when the definition has no program slot, or when that slot is not
    /// a base slot in the current linking state.
    /// </summary>
    private Sideable<ProgramSlot[]> GetAffectedProgramSlots(bool programsAreLinked, TrimmerLocator trimmerLocator, TrimmerDefinition trimmerDefinition) {
        var affectedProgramSlots = new Sideable<ProgramSlot[]>();
        if (!trimmerDefinition.ProgramSlot.HasValue) {
            return affectedProgramSlots;
        }

        // Without an HiKey, the instruments on every selected side must share one linking
        // mechanism; differing mechanisms make Single throw InvalidOperationException.
        var linkingMechanism = (object)trimmerDefinition.HiKey == null
            ? trimmerDefinition.InstrumentSelectionData.AsEnumerable().Select(i => this.configurationFacade.GetProgramLinkingMechanism(i.InstrumentKey)).Distinct().Single()
            : this.configurationFacade.GetProgramLinkingMechanism(trimmerDefinition.HiKey);
        var configuration = this.configurationFacade.GetProgramLinkingConfiguration(linkingMechanism);
        var programLinkingState = programsAreLinked ? "On" : "Off";
        // The linking state is picked by the string "On" or "Off", and exactly one state with that
        // name must exist.
        var linkingState = configuration.LinkingStates.Single(item => item.State.Equals(programLinkingState));
        // Only edits on a base program slot spread to linked programs.
        if (!linkingState.BaseProgramSlots.Contains(trimmerDefinition.ProgramSlot.Value)) {
            return affectedProgramSlots;
        }

        // An unsided definition computes affected slots separately for each selected side.
        if (!trimmerDefinition.Side.HasValue) {
            foreach (var side in trimmerDefinition.InstrumentSelectionData.StrictSides()) {
                List<ProgramSlot> tmpOverallAffectedProgramSlots = new List<ProgramSlot>();
                var data = trimmerDefinition.InstrumentSelectionData.Value(side);
                tmpOverallAffectedProgramSlots.AddRange(linkingState.GetAffectedPrograms(trimmerLocator, data));
                affectedProgramSlots.Assign(side, tmpOverallAffectedProgramSlots.Distinct().ToArray());
            }
        }
        else {
            var side = trimmerDefinition.Side.Value;
            var data = trimmerDefinition.InstrumentSelectionData.Value(side);
            var tmpAffectedProgramSlots = linkingState.GetAffectedPrograms(trimmerLocator, data);
            affectedProgramSlots.Assign(side, tmpAffectedProgramSlots.ToArray());
        }

        return affectedProgramSlots;
    }

    /// <summary>
    /// Find a transformation of a given name in the set of imported transformations. Remark: throws when not found.
    /// </summary>
    /// <param name="transformationName">The name of the transformation.</param>
    /// <returns>The transformation or throws.</returns>
    private ITrimmerTransformation FindTransformation(string transformationName) =>
        this.transformations.First(lazy => lazy.Value != null && lazy.Value.Name == transformationName).Value;
}
