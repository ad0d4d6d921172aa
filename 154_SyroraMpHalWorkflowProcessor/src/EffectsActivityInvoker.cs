/*
 * Applies an effects activity to the instrument on one session and port. It validates the
 * arguments and reads the detected instrument's properties from session data. The effects engine
 * turns the selected effects into chip results, which are converted to chip-service parameters and
 * sent as one write command. HasActivity uses the same instrument properties to check that every
 * selected effect name is known to the engine. During invocation, failures other than cancellation
 * are wrapped in WorkflowRuntimeException.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using System.Diagnostics.CodeAnalysis;
using CHIP = Syrora.MpHal.ChipService.ChipCommands;
using EET = Syrora.MpHal.EffectsTransformationEngine;

namespace Syrora.MpHal.WorkflowProcessor;

[ExcludeFromCodeCoverage]
internal class EffectsActivityInvoker : ActivityInvokerBase<EffectsActivity, ActivityResult>
{
    /// <summary>
    /// Supplies session data for the instrument lookup and executes the final chip command.
    /// </summary>
    private readonly IChipService chipService;
    private readonly IEffectsTransformationEngine effectsTransformationEngine;
    private readonly ILogger logger;

    public EffectsActivityInvoker(IChipService chipService, IEffectsTransformationEngine effectsTransformationEngine, ILogger<EffectsActivityInvoker> logger)
    {
        this.chipService = chipService;
        // Only the engine is checked for null; the logger may be null, and every use of it goes
        // through the null-conditional operator.
        this.effectsTransformationEngine = effectsTransformationEngine ?? throw new ArgumentNullException(nameof(effectsTransformationEngine));
        this.logger = logger;
    }

    public override async Task<ActivityResult> InvokeActivityAsync(string sessionId, string port, EffectsActivity effectsActivity)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }

        ArgumentNullException.ThrowIfNull(effectsActivity, nameof(effectsActivity));
        
        // An empty selection is rejected before any session lookup or chip work.
        if(!effectsActivity.EffectSelection.Any())
        {
            throw new ArgumentException("There is no effects to transform and write to the hearings instrument.", nameof(effectsActivity));
        }

        logger?.Debug(() => $"EffectName/selections: '{(string.IsNullOrEmpty(effectsActivity.Name) ? string.Join("', '", effectsActivity.EffectSelection.Select(es => es.EffectName)) : effectsActivity.Name)}' (Port: {port})");

        try
        {
            // The sensor is disposed when the try block exits, whether it returns or throws; a
            // null sensor from a null logger is allowed by using.
            using var sensor = logger?.CreatePerformanceSensor("WorkflowProcessor", "EffectsActivityInvoker port: " + port);

            // These instrument properties travel to the engine inside the container together with
            // the effect selections.
            IReadOnlyDictionary<string, object> hiidProperties = GetHiidProperties(sessionId, port);

            EffectSelectionContainer container = new EffectSelectionContainer
            {
                EffectSelections = effectsActivity.EffectSelection,
                HiidProperties = hiidProperties,
            };

            IEnumerable<EET.ChipEffectResult> chipEffectResults = effectsTransformationEngine.TransformToChip(
                container);

            // The converted sequence is lazy and is materialized once by ToList inside
            // CreateChipParameterChipCommand.
            var chipCommand = CreateChipParameterChipCommand(
                chipEffectResults.ToChipEffectResults(),
                effectsActivity.Slot);

            // Only after the command completes is a result returned, named after the activity.
            await chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand).ConfigureAwait(false);

            return new ActivityResult(effectsActivity.Name);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            var effectNames = $"The {nameof(EffectsActivity)} falied for the following effects: {string.Join(")', '", effectsActivity.EffectSelection.Select(e => e.EffectName))}";
            throw new WorkflowRuntimeException(effectNames, exception);
        }
    }

    /// <summary>
    /// Because of the null-conditional operator, a null instrument entry for the port yields null
    /// rather than throwing.
    /// </summary>
    private IReadOnlyDictionary<string, object> GetHiidProperties(string sessionId, string port)
    {
        SessionData data = chipService.GetSessionData(sessionId);
        return data.DetectedInstruments[port]?.HiidData.Properties;
    }

    /// <summary>
    /// Mirrors the argument checks of InvokeActivityAsync. An empty selection returns true here,
    /// because All over no items is true.
    /// </summary>
    public override bool HasActivity(string sessionId, string port, EffectsActivity effectsActivity)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }

        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }

        ArgumentNullException.ThrowIfNull(effectsActivity, nameof(effectsActivity));

        IReadOnlyDictionary<string, object> hiidProperties = GetHiidProperties(sessionId, port);

        // The engine is asked for every effect available to these properties, with an empty
        // collection as the second argument. ToDictionary throws if two effects share a name.
        Dictionary<string, bool> allEffects = effectsTransformationEngine.GetEffects(
                hiidProperties,
                [])
            .ToDictionary(e => e.EffectName, _ => true);

        return effectsActivity.EffectSelection.All(effect =>
            allEffects.ContainsKey(effect.EffectName));
    }

    /// <summary>
    /// Builds one parameter per effect and one non-volatile write command for the given slot. The
    /// list is materialized so that GetMemoryDestination and the command share the same parameters.
    /// </summary>
    private static CHIP.ChipParameterChipCommand CreateChipParameterChipCommand(
        IEnumerable<ChipService.ChipEffectResult> chipEffects,
        ProgramSlot slot)
    {
        var chipParameters = chipEffects.Select(e =>
        {
            return new ChipParameter
            {
                Path = GetPath(e.Name, e.Region),
                Scope = e.Scope,
                ScopeRecord = e.ScopeRecord,
                ParameterType = e.ParameterType,
                Format = e.Value is string ? ValueFormat.Literal : ValueFormat.Native,
                Value = e.Value
            };
        }).ToList();

        var destination = GetMemoryDestination(chipParameters);
        return new CHIP.ChipParameterChipCommand
        {
            Slot = slot.ToChipProgramSlot(),
            Action = CHIP.MemoryAction.Write,
            Destination = destination,
            Persistence = CHIP.PersistenceOptions.NonVolatile,
            ChipParameters = chipParameters
        };
    }

    /// <summary>
    /// All ScopeRecords blank gives Clean, all set gives User, and e.g. one "" and one "x" gives
    /// Mixed. An empty list matches the first check and gives Clean.
    /// </summary>
    private static CHIP.MemoryDestination GetMemoryDestination(IEnumerable<ChipParameter> chipParameters)
    {
        if (chipParameters.All(cp => string.IsNullOrWhiteSpace(cp.ScopeRecord)))
        {
            return CHIP.MemoryDestination.Clean;
        }
        if (chipParameters.All(cp => !string.IsNullOrWhiteSpace(cp.ScopeRecord)))
        {
            return CHIP.MemoryDestination.User;
        }

        return CHIP.MemoryDestination.Mixed;
    }

    /// <summary>
    /// Region "R" with name "Gain" gives "R.Gain"; a blank or whitespace region returns the name
    /// alone.
    /// </summary>
    private static string GetPath(string name, string region)
    {
        if (string.IsNullOrWhiteSpace(region))
        {
            return name;
        }
        return region + "." + name;
    }
}
