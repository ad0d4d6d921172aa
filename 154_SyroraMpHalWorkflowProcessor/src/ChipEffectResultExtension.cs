/*
 * Converts chip effect results between the effects transformation engine's model and the chip
 * service's model, in either direction, singly or as sequences. Each conversion builds a new
 * object and assigns the same six properties to it: Name, Value, ParameterType, Region, Scope and
 * ScopeRecord.
 */
using System.Diagnostics.CodeAnalysis;
using ChipServiceNamespace=Syrora.MpHal.ChipService;
using EffectsEngineNamespace = Syrora.MpHal.EffectsTransformationEngine;

namespace Syrora.MpHal.WorkflowProcessor;

[ExcludeFromCodeCoverage]
public static class ChipEffectResultExtension
{
    /// <summary>
    /// Engine result to chip service result; a null receiver throws NullReferenceException on the
    /// first property read.
    /// </summary>
    public static ChipServiceNamespace.ChipEffectResult ToChipEffectResult(this EffectsEngineNamespace.ChipEffectResult result)
    {
        return new ChipServiceNamespace.ChipEffectResult
        {
            Name = result.Name,
            Value = result.Value,
            ParameterType = result.ParameterType,
            Region = result.Region,
            Scope = result.Scope,
            ScopeRecord = result.ScopeRecord,
        };
    }
    /// <summary>
    /// Same property mapping in the other direction, so a round trip yields an object with the same
    /// property values.
    /// </summary>
    public static EffectsEngineNamespace.ChipEffectResult ToChipEffectResult(this ChipServiceNamespace.ChipEffectResult result)
    {
        return new EffectsEngineNamespace.ChipEffectResult
        {
            Name = result.Name,
            Value = result.Value,
            ParameterType = result.ParameterType,
            Region = result.Region,
            Scope = result.Scope,
            ScopeRecord = result.ScopeRecord,
        };
    }

    /// <summary>
    /// Select is deferred, so nothing is converted until the sequence is enumerated, and each
    /// enumeration builds new objects. The overload is chosen by the element type of the source.
    /// </summary>
    public static IEnumerable<ChipServiceNamespace.ChipEffectResult> ToChipEffectResults(
        this IEnumerable<EffectsEngineNamespace.ChipEffectResult> results)
    { 
        return results.Select(r => r.ToChipEffectResult());
    }

    public static IEnumerable<EffectsEngineNamespace.ChipEffectResult> ToChipEffectResults(
        this IEnumerable<ChipServiceNamespace.ChipEffectResult> results)
    {
        return results.Select(r => r.ToChipEffectResult());
    }
}
