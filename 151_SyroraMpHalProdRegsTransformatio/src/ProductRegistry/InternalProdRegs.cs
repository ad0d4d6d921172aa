/*
 * Holds one product registry's values in a value container and converts them between the ProdRegs
 * object model, a packed bit stream and a value lookup. Either Populate overload builds a new
 * container with a general scope and one scope per program, then replaces the stored container.
 * ExtractProdRegs, ExtraPersistableDeviceData, Validate and GetValueLookup all read that stored
 * container, so Populate must be called first. The definition decides which scopes exist, which
 * properties each program template carries, and the order of properties in the bit stream. Writing
 * and reading therefore walk the same sequence: program header, general scope, then each program
 * scope in header order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Extensions;
using Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    internal class InternalProdRegs : IInternalProdRegs
    {
        private readonly IProdRegsDefinition prodRegsDefinition;
        private readonly IProdRegsValueContainerManager prodRegsValueContainerManager;
        /// <summary>
        /// Replaced as a whole by each Populate call and read by every other public member; it is
        /// null until the first Populate.
        /// </summary>
        private IProdRegsValueContainer prodRegsValueContainer;

        public InternalProdRegs(IProdRegsDefinition prodRegsDefinition, IProdRegsValueContainerManager prodRegsValueContainerManager)
        {
            ArgumentNullException.ThrowIfNull(prodRegsDefinition, nameof(prodRegsDefinition));
            ArgumentNullException.ThrowIfNull(prodRegsValueContainerManager, nameof(prodRegsValueContainerManager));

            this.prodRegsDefinition = prodRegsDefinition;
            this.prodRegsValueContainerManager = prodRegsValueContainerManager;
        }

        /// <inheritdoc />
        public Version Version
        {
            get
            {
                return prodRegsDefinition.Version;
            }
        }

        /// <inheritdoc />
        public void Populate(ProdRegs prodRegs)
        {
            ArgumentNullException.ThrowIfNull(prodRegs, nameof(prodRegs));
            // The container is built locally and stored only at the end, so an exception partway
            // through leaves the previously populated container in place.
            IProdRegsValueContainer valueContainer = prodRegsValueContainerManager.CreateValueContainer();

            // With Units null no general scope is added at all, whereas the bit-stream overload
            // adds one whenever the definition has a general scope.
            if (prodRegs.Units != null)
            {
                IEditableParameterScope scope = prodRegsValueContainerManager.CreateAndAddGeneralScope(valueContainer);
                AddUnitsToScope(scope, prodRegs.Units);
            }

            if (prodRegs.Programs != null)
            {
                foreach (Program program in prodRegs.Programs)
                {
                    // program.Units is enumerated directly, so every program must carry a Units
                    // collection.
                    ProgramKey programKey = new(program);
                    IEditableParameterScope scope = prodRegsValueContainerManager.CreateAndAddProgramScope(valueContainer, programKey);
                    AddUnitsToScope(scope, program.Units);
                }
            }

            prodRegsValueContainer = valueContainer;
        }

        /// <summary>
        /// Flattens units into the scope: each key/value pair of each unit's Properties goes to the
        /// manager together with its unit.
        /// </summary>
        private void AddUnitsToScope(IEditableParameterScope scope, IEnumerable<Unit> units)
        {
            foreach (Unit unit in units)
            {
                foreach (KeyValuePair<string, object> property in unit.Properties)
                {
                    prodRegsValueContainerManager.AddValue(scope, unit, property);
                }
            }
        }

        /// <inheritdoc />
        public void Populate(IEnumerable<byte> serializedData)
        {
            IProdRegsValueContainer valueContainer = prodRegsValueContainerManager.CreateValueContainer();
            IBitReader reader = prodRegsValueContainerManager.CreateBitReader(serializedData);

            // The read order must mirror ExtraPersistableDeviceData: program keys from the header,
            // then general properties, then each program's properties in header order.
            IDictionary<ScopeType, IProdRegsScopeDefinition> scopeDefinitions = prodRegsDefinition.GetScopeDefinitions();

            // Without a program scope definition no header is read, the key list stays empty and
            // no program scopes are created.
            List<ProgramKey> programKeys = new(0);
            if (scopeDefinitions.TryGetValue(ScopeType.Program, out IProdRegsScopeDefinition? programScopeDefinition))
            {
                // ToList materialises the keys here, so any reading done during enumeration
                // happens before the general scope is read.
                programKeys = ReadHeader(reader, programScopeDefinition).ToList();
            }

            if (scopeDefinitions.ContainsKey(ScopeType.General))
            {
                IEnumerable<IPropertyDefinition> generalPropertyDefinitions = prodRegsDefinition.GetGeneralDefinitions();
                IEditableParameterScope generalScope = prodRegsValueContainerManager.CreateAndAddGeneralScope(valueContainer);
                ReadScope(reader, generalPropertyDefinitions, generalScope);
            }

            if (scopeDefinitions.ContainsKey(ScopeType.Program))
            {
                List<IPropertyDefinition> programPropertyDefinitions = prodRegsDefinition.GetProgramDefinitions().ToList();
                foreach (ProgramKey programKey in programKeys)
                {
                    IEditableParameterScope programScope = prodRegsValueContainerManager.CreateAndAddProgramScope(valueContainer, programKey);
                    // Only definitions accepted by the template's unit filter are read, so a
                    // program's bit layout depends on its template. Two programs with different
                    // templates may consume different numbers of bits.
                    IEnumerable<IPropertyDefinition> relevantDefinitions = programPropertyDefinitions.Where(prodRegsDefinition.GetUnitFilter(programKey.ProgramTemplate));
                    ReadScope(reader, relevantDefinitions, programScope);
                }
            }

            prodRegsValueContainer = valueContainer;
        }

        /// <inheritdoc />
        public ProdRegs ExtractProdRegs()
        {
            // Version comes from the definition, not from the populated data, and units and
            // programs are rebuilt by walking the definitions. The output is therefore shaped by
            // the definition rather than by what was populated.
            ProdRegs prodRegs = new()
            {
                Version = Version?.ToString(),
                Units = CreateUnits(prodRegsDefinition.GetGeneralDefinitions(), prodRegsValueContainer.GetGeneralScope()),
                Programs = CreatePrograms(prodRegsDefinition.GetProgramDefinitions(), prodRegsValueContainer.GetProgramScopes())
            };

            return prodRegs;
        }

        private IEnumerable<Unit> CreateUnits(IEnumerable<IPropertyDefinition> definitions, IParameterScope scope)
        {
            // Grouping by UnitName gives one Unit per distinct name, in order of first appearance.
            // ToDictionary throws if two definitions in one unit yield the same property key.
            IEnumerable<IGrouping<string, IPropertyDefinition>> propertyGroups = definitions.GroupBy(d => d.UnitName);
            return propertyGroups.Select(propertyGroup => new Unit(propertyGroup.Key)
            {
                Properties = propertyGroup
                    .Select(pd => prodRegsValueContainerManager.GetProperty(scope, pd))
                    .ToDictionary(x => x.Key, x => x.Value)
            }).ToArray();
        }

        private IEnumerable<Program> CreatePrograms(IEnumerable<IPropertyDefinition> definitions, IEnumerable<IProgramParameterScope> scopes)
        {
            // One Program per container scope, in container order. Each Program gets only the
            // definitions its template's filter accepts.
            return scopes.Select(s => new Program
            {
                ProgramSlot = s.ProgramSlot,
                ProgramTemplate = s.ProgramTemplate,
                Units = CreateUnits(definitions.Where(prodRegsDefinition.GetUnitFilter(s.ProgramTemplate)), s)
            }).ToArray();
        }

        /// <inheritdoc />
        public byte[] ExtraPersistableDeviceData()
        {
            BitContainer bits = new();
            IBitWriter bitWriter = prodRegsValueContainerManager.CreateBitWriter(bits);
            IDictionary<ScopeType, IProdRegsScopeDefinition> prodRegsScopeDefinitions = prodRegsDefinition.GetScopeDefinitions();

            List<IProgramParameterScope> sortedProgramScopes = new(0);
            if (prodRegsScopeDefinitions.TryGetValue(ScopeType.Program, out IProdRegsScopeDefinition? progScopeDef))
            {
                IProdRegsScopeDefinition programScopeDefinition = progScopeDef!;
                // Programs are sorted by their slot's position in ValidProgramSlots, not kept in
                // container order. The same sorted list feeds both the header and the program
                // bodies, so the key order a reader gets from the header matches the order of the
                // bodies.
                ProgramSlotComparer comparer = new(programScopeDefinition.ValidProgramSlots);
                sortedProgramScopes = prodRegsValueContainer.GetProgramScopes()
                    .OrderBy(prgScope => prgScope.ProgramSlot, comparer)
                    .ToList();

                WriteHeader(bitWriter, programScopeDefinition, sortedProgramScopes);
            }

            if (prodRegsScopeDefinitions.ContainsKey(ScopeType.General))
            {
                IParameterScope generalScope = prodRegsValueContainer.GetGeneralScope();
                IEnumerable<IPropertyDefinition> generalPropertyDefinitions = prodRegsDefinition.GetGeneralDefinitions();

                WriteScope(bitWriter, generalPropertyDefinitions, generalScope);
            }

            if (prodRegsScopeDefinitions.ContainsKey(ScopeType.Program))
            {
                List<IPropertyDefinition> programPropertyDefinitions = prodRegsDefinition.GetProgramDefinitions().ToList();
                // Each program is written with its template-filtered definitions, matching the
                // filter the reading overload applies per program key.
                foreach (IProgramParameterScope readParameterScope in sortedProgramScopes)
                {
                    WriteScope(bitWriter, programPropertyDefinitions.Where(prodRegsDefinition.GetUnitFilter(readParameterScope.ProgramTemplate)), readParameterScope);
                }
            }

            return bits.ToByteArray();
        }

        private void WriteHeader(IBitWriter writer, IProdRegsScopeDefinition programScopeDefinition, IEnumerable<IProgramParameterScope> programScopes)
        {
            prodRegsValueContainerManager.WriteHeader(writer, programScopeDefinition, programScopes);
        }

        /// <summary>
        /// Properties are written strictly in the order given, so ReadScope must receive the same
        /// definitions in the same order for the stream to decode.
        /// </summary>
        private void WriteScope(IBitWriter writer, IEnumerable<IPropertyDefinition> propertyDefinitions, IParameterScope scope)
        {
            foreach (IPropertyDefinition propertyDefinition in propertyDefinitions)
            {
                prodRegsValueContainerManager.WriteProperty(writer, scope, propertyDefinition);
            }
        }

        private IEnumerable<ProgramKey> ReadHeader(IBitReader reader, IProdRegsScopeDefinition scopeDefinition)
        {
            return prodRegsValueContainerManager.ReadHeader(reader, scopeDefinition);
        }

        /// <summary>
        /// Each definition consumes its value from the reader in turn, so definition order decides
        /// which bits belong to which property.
        /// </summary>
        private void ReadScope(IBitReader reader, IEnumerable<IPropertyDefinition> propertyDefinitions, IEditableParameterScope scope)
        {
            foreach (IPropertyDefinition propertyDefinition in propertyDefinitions)
            {
                prodRegsValueContainerManager.ReadProperty(reader, scope, propertyDefinition);
            }
        }

        /// <inheritdoc />
        public void Validate()
        {
            // Errors from all scopes are collected and thrown together in one exception, so a
            // caller sees every problem at once.
            List<ValidationError> validationErrors = [];

            IEnumerable<IPropertyDefinition> generalPropertyDefinitions = prodRegsDefinition.GetGeneralDefinitions();
            IParameterScope generalScope = prodRegsValueContainer.GetGeneralScope();
            // The general scope is validated whether or not the definition declares one, unlike
            // the serialization paths.
            ValidateScope(validationErrors, generalPropertyDefinitions, generalScope, ScopeType.General);

            List<IPropertyDefinition> programPropertyDefinitions = prodRegsDefinition.GetProgramDefinitions().ToList();
            IEnumerable<IProgramParameterScope> programScopes = prodRegsValueContainer.GetProgramScopes();
            foreach (IProgramParameterScope programScope in programScopes)
            {
                Func<IPropertyDefinition, bool> unitFilter = prodRegsDefinition.GetUnitFilter(programScope.ProgramTemplate);
                ValidateScope(validationErrors, programPropertyDefinitions.Where(unitFilter), programScope, ScopeType.Program);
            }

            if (validationErrors.Count > 0)
            {
                throw new ValidationException(validationErrors);
            }
        }

        private void ValidateScope(List<ValidationError> errors, IEnumerable<IPropertyDefinition> propertyDefinitions, IParameterScope scope, ScopeType scopeType)
        {
            // A null result means the value passed, and the Where below drops it. The lazy query
            // runs once, when AddRange enumerates it.
            IEnumerable<ValidationError> scopeErrors = propertyDefinitions
                .Select(propertyDefinition => prodRegsValueContainerManager.ValidateValue(scope, propertyDefinition, scopeType));

            errors.AddRange(scopeErrors.Where(validationError => validationError != null));

            // Keys are compared in both directions. For example, if the scope holds (A,x) and
            // (A,y) and the definitions give (A,x) and (B,z), then (A,y) is reported as not
            // defined and (B,z) as missing.
            List<ParameterKey> scopeKeys = scope.GetAllKeys().ToList();
            List<ParameterKey> definitionKeys = propertyDefinitions
                .Select(p => new ParameterKey(p.UnitName, p.Name))
                .ToList();

            IEnumerable<ValidationError> setButNotDefined = ValidateCollections(scopeKeys, definitionKeys, "The Property or Unit is not defined.", scopeType);
            errors.AddRange(setButNotDefined);

            IEnumerable<ValidationError> definedButNotSet = ValidateCollections(definitionKeys, scopeKeys, "The Property or Unit is defined but is missing from this instance of ProdRegs.", scopeType);
            errors.AddRange(definedButNotSet);
        }

        private static IEnumerable<ValidationError> ValidateCollections(IEnumerable<ParameterKey> collection1, IEnumerable<ParameterKey> collection2, string errorMessage, ScopeType scopeType)
        {
            // Except is a set difference, so a key repeated in either collection is reported at
            // most once.
            return collection1.Except(collection2).Select(key => new ValidationError(scopeType, key.UnitName, key.PropertyName, errorMessage));
        }

        /// <inheritdoc />
        public IValueLookup GetValueLookup()
        {
            // Only this member reports a container that was never populated; the other readers
            // assume Populate has run.
            if (prodRegsValueContainer == null)
            {
                throw new InvalidOperationException("The internal value container is not instantiated through the factory.");
            }

            return prodRegsValueContainer;
        }
    }
}
