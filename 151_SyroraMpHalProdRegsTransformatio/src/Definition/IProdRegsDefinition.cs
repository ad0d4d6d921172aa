/*
 * Exposes a versioned definition made of general property definitions, program property
 * definitions and one scope definition per ScopeType.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    internal interface IProdRegsDefinition
    {
        Version Version { get; }
        IEnumerable<IPropertyDefinition> GetGeneralDefinitions();
        IEnumerable<IPropertyDefinition> GetProgramDefinitions();
        IDictionary<ScopeType, IProdRegsScopeDefinition> GetScopeDefinitions();
        /// <summary>
        /// Returns a predicate that picks out the property definitions that apply to the given
        /// program template.
        /// </summary>
        Func<IPropertyDefinition, bool> GetUnitFilter(string programTemplate);
    }
}
