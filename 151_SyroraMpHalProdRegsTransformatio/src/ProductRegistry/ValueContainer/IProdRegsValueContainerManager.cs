/*
 * Ties value containers to property definitions: it creates containers and scopes, turns unit
 * properties into scope values and back, validates values, and reads or writes properties and the
 * program header through bit readers and writers.
 */
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal interface IProdRegsValueContainerManager
    {
        IProdRegsValueContainer CreateValueContainer();
        IEditableParameterScope CreateAndAddGeneralScope(IProdRegsValueContainer valueContainer);
        IEditableParameterScope CreateAndAddProgramScope(IProdRegsValueContainer valueContainer, ProgramKey programKey);
        /// <summary>
        /// Stores one name and value pair belonging to a Unit into an editable scope.
        /// </summary>
        void AddValue(IEditableParameterScope scope, Unit unit, KeyValuePair<string, object> property);
        KeyValuePair<string, object> GetProperty(IParameterScope scope, IPropertyDefinition propertyDefinition);
        /// <summary>
        /// Returns a ValidationError for the value a definition describes; the ScopeType argument
        /// says whether the scope is general or program.
        /// </summary>
        ValidationError ValidateValue(IParameterScope scope, IPropertyDefinition propertyDefinition, ScopeType scopeType);
        IBitWriter CreateBitWriter(IBitContainer bitContainer);
        void WriteProperty(IBitWriter writer, IParameterScope scope, IPropertyDefinition propertyDefinition);
        /// <summary>
        /// Writes the program header from the scope definition and the program scopes; ReadHeader
        /// takes a scope definition and returns the ProgramKey values read.
        /// </summary>
        void WriteHeader(IBitWriter writer, IProdRegsScopeDefinition programScopeDefinition, IEnumerable<IProgramParameterScope> programScopes);
        IBitReader CreateBitReader(IEnumerable<byte> serializedData);
        void ReadProperty(IBitReader reader, IEditableParameterScope scope, IPropertyDefinition propertyDefinition);
        IEnumerable<ProgramKey> ReadHeader(IBitReader reader, IProdRegsScopeDefinition scopeDefinition);
    }
}
