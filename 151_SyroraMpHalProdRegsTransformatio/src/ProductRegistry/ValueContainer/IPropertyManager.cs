/*
 * Handles values of one kind: the inherited metadata gives its .NET type, kind and format, and
 * these members fetch, write, read and validate a value stored under a ParameterKey.
 */
using System.Collections.Generic;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal interface IPropertyManager : IPropertyManagerMetadata
    {
        KeyValuePair<string, object> GetProperty(IParameterScope scope, ParameterKey key);
        void WriteValue(IBitWriter writer, IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition);
        void ReadValue(IBitReader reader, IEditableParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition);
        /// <summary>
        /// Checks the value stored under the key against the definition, with ScopeType telling a
        /// general scope from a program scope.
        /// </summary>
        ValidationError ValidateValue(IParameterScope scope, ParameterKey key, IPropertyDefinition propertyDefinition, ScopeType scopeType);
    }
}
