/*
 * Declares collecting variables from chip effect results through a memory map container, filtered
 * by a CollectVariableType.
 */
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal interface IChipEffectResultExtensions
    {
        IReadOnlyCollection<IVariable> CollectVariables(IMemoryMapContainer container, IEnumerable<ChipEffectResult> chipEffectResults, CollectVariableType variableType);
    }
}
