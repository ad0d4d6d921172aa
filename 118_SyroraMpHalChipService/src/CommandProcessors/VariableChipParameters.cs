/*
 * Resolves each dictionary key to a memory-map variable and sets that variable's value from the
 * entry. Returns the variables in the dictionary's enumeration order.
 */
using Syrora.MpHal.MetaxRuntimeModel.Util;
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal static class VariableChipParameters
    {
        internal static IEnumerable<IVariable> Initialize(IMemoryMapContainer container,
            IDictionary<string, object> hiidChipParameters)
        {
            var chipParameters = new List<IVariable>();
            // A null dictionary gives an empty list instead of an exception.
            if (hiidChipParameters == null)
                return chipParameters;

            foreach (var parameter in hiidChipParameters)
            {
                var iVariable = container.SelectVariable(parameter.Key);
                iVariable.SetPrimValue(parameter.Value);
                chipParameters.Add(iVariable);
            }
            return chipParameters;
        }
    }
}
