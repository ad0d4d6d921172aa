/*
 * Declares collecting parameter-value pairs from a chip parameter command through a memory map
 * container, filtered by a CollectVariableType.
 */
using System.Collections.Generic;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal interface IChipParametersExtensions
    {
        IReadOnlyCollection<ParameterValuePair> CollectVariables(IMemoryMapContainer container, ChipParameterChipCommand command, CollectVariableType variableType);
    }
}
