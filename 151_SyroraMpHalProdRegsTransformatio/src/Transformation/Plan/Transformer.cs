/*
 * Turns groups of effect records, keyed by program slot, into effect selections. Transform keeps
 * only the slots the input provider can supply. For each kept slot it runs the function nodes,
 * hands the gathered outputs to the subclass's GetTransformerResults, and expands each result
 * against that slot's records. Failures in that work get the slot's program and record names
 * attached before being rethrown.
 */
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

internal abstract class Transformer
{
    protected Transformer(ILookup<ProgramSlotInfo, EffectRecord> slot2Records, IEnumerable<FunctionNode> functions)
    {
        ArgumentNullException.ThrowIfNull(slot2Records, nameof(slot2Records));
        ArgumentNullException.ThrowIfNull(functions, nameof(functions));

        Slot2Records = slot2Records;
        Functions = functions;
    }

    public IEnumerable<EffectSelection> Transform(IInputProvider inputProvider)
    {
        // ToList runs every slot's work before Transform returns, so callers get a finished list
        // rather than a deferred query.
        return Slot2Records
            .Where(slot2RecordLookUp => inputProvider.HasInputSource(slot2RecordLookUp.Key))
            .SelectMany(CreateEffectSelections)
            .ToList();

        IEnumerable<EffectSelection> CreateEffectSelections(IGrouping<ProgramSlotInfo, EffectRecord> slot2RecordLookUp)
        {
            try
            {
                var functionOutputValues = ExecuteFunctions(inputProvider, slot2RecordLookUp.Key);
                IEnumerable<TransformationResult> results = GetTransformerResults(inputProvider, functionOutputValues, slot2RecordLookUp.Key);
                IEnumerable<EffectRecord> records = Slot2Records[slot2RecordLookUp.Key];
                return results.SelectMany(transformationResult => transformationResult.CreateEffectSelections(records));
            }
            catch (Exception e)
            {
                // We add context to all exceptions raised in the transformation code. This make it possible to understand which production program on which record
                // caused the exception.
                string productionProgram = slot2RecordLookUp.Key.ProdRegsProgramSlot;
                List<string> records = slot2RecordLookUp.Select(value => value.Record).ToList();

                // The bare throw keeps the original stack trace, and Data gains the two context
                // entries.
                e.Data["SourceProgram"] = productionProgram;
                e.Data["TargetRecords"] = records;
                throw;
            }
        }
    }

    /// <summary>
    /// Functions run in sequence, and each one receives every output of the nodes before it, so
    /// their order matters.
    /// </summary>
    private Dictionary<string, object> ExecuteFunctions(IInputProvider inputProvider, ProgramSlotInfo programSlotInfo)
    {
        var allFunctionOutputsSoFar = new Dictionary<string, object>();

        foreach (var functionNode in Functions)
        {
            var functionOutputs = functionNode.ExecuteFunction(inputProvider, allFunctionOutputsSoFar, programSlotInfo);
            // ToDictionary throws if a later node outputs a key that an earlier one already
            // produced. For example, outputs {a} then {b} merge to {a, b}, but {a} then {a} fails.
            allFunctionOutputsSoFar = allFunctionOutputsSoFar.Concat(functionOutputs)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        return allFunctionOutputsSoFar;
    }

    protected abstract IEnumerable<TransformationResult> GetTransformerResults(IInputProvider inputProvider, Dictionary<string, object> functionOutputValues, ProgramSlotInfo programSlotInfo);
    public IEnumerable<FunctionNode> Functions { get; }
    public ILookup<ProgramSlotInfo, EffectRecord> Slot2Records { get; }
}
