/*
 * Builds value containers and their scopes, and routes reading, writing and validation of each
 * property to the IPropertyManager registered for that property's kind and format. The constructor
 * indexes the managers by a KindKey made of Kind and Format. Each per-property method rebuilds the
 * same key from the definition's Type to look a manager up. Serialized data consists of a header
 * followed by property values. WriteHeader and ReadHeader encode the program count, then a slot
 * index and a template index for each program, using the bit widths from the scope definition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
using Syrora.MpHal.ProdRegsTransformationEngine.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry.ValueContainer
{
    internal class ProdRegsValueContainerManager : IProdRegsValueContainerManager
    {
        private readonly IParameterScopeFactory parameterScopeFactory;
        private readonly Dictionary<KindKey, IPropertyManager> propertyManagersPropertyKindMap;

        public ProdRegsValueContainerManager(IParameterScopeFactory parameterScopeFactory, IEnumerable<IPropertyManager> propertyManagers)
        {
            ArgumentNullException.ThrowIfNull(propertyManagers);

            this.parameterScopeFactory = parameterScopeFactory ?? throw new ArgumentNullException(nameof(parameterScopeFactory));
            var managers = propertyManagers.ToList();
            // ToDictionary throws ArgumentException if two managers report the same Kind and
            // Format, so each pair can be registered only once.
            propertyManagersPropertyKindMap = managers.ToDictionary(pm => new KindKey(pm), pm => (IPropertyManager)pm);
        }

        public IProdRegsValueContainer CreateValueContainer()
        {
            return new ProdRegsValueContainer(parameterScopeFactory);
        }

        public IEditableParameterScope CreateAndAddGeneralScope(IProdRegsValueContainer valueContainer)
        {
            ArgumentNullException.ThrowIfNull(valueContainer);

            // The scope is created before it is added. If the container rejects it because a
            // general scope is already set, the new scope is discarded and the exception
            // propagates.
            var scope = parameterScopeFactory.CreateEditableScope();
            valueContainer.AddGeneralScope(scope);
            return scope;
        }

        public IEditableParameterScope CreateAndAddProgramScope(IProdRegsValueContainer valueContainer, ProgramKey programKey)
        {
            ArgumentNullException.ThrowIfNull(valueContainer);

            var scope = parameterScopeFactory.CreateEditableScope();
            valueContainer.AddProgramScope(programKey, scope);
            return scope;
        }

        /// <summary>
        /// The stored key combines the unit's Name with the property name. A null property name
        /// throws ArgumentNullException, while a null value is passed on to the scope as it is.
        /// </summary>
        public void AddValue(IEditableParameterScope scope, Unit unit, KeyValuePair<string, object> property)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(unit);

            if (property.Key == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var key = new ParameterKey(unit.Name, property.Key);
            scope.AddValue(key, property.Value);
        }

        public KeyValuePair<string, object> GetProperty(IParameterScope scope, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            var key = new ParameterKey(propertyDefinition);
            // The indexer throws KeyNotFoundException when no manager has been registered for the
            // definition's kind and format.
            IPropertyManager propertyManager = propertyManagersPropertyKindMap[new KindKey(propertyDefinition.Type)];
            return propertyManager.GetProperty(scope, key);
        }

        public ValidationError? ValidateValue(IParameterScope scope, IPropertyDefinition propertyDefinition, ScopeType scopeType)
        {
            ArgumentNullException.ThrowIfNull(scope);
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            var key = new ParameterKey(propertyDefinition);
            IPropertyManager propertyManager = propertyManagersPropertyKindMap[new KindKey(propertyDefinition.Type)];
            return propertyManager.ValidateValue(scope, key, propertyDefinition, scopeType);
        }

        public IBitWriter CreateBitWriter(IBitContainer bitContainer)
        {
            return new BitWriter(bitContainer);
        }

        public void WriteProperty(IBitWriter writer, IParameterScope scope, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            var key = new ParameterKey(propertyDefinition);
            IPropertyManager propertyManager = propertyManagersPropertyKindMap[new KindKey(propertyDefinition.Type)];
            // Any failure inside the manager, including a missing value or a null argument, is
            // rethrown as an InvalidOperationException. Its message carries the key, and the
            // original exception is kept as InnerException.
            try
            {
                propertyManager.WriteValue(writer, scope, key, propertyDefinition);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed to write value {0}", key), ex);
            }
        }

        public void WriteHeader(IBitWriter writer, IProdRegsScopeDefinition programScopeDefinition, IEnumerable<IProgramParameterScope> programScopes)
        {
            ArgumentNullException.ThrowIfNull(writer);
            ArgumentNullException.ThrowIfNull(programScopeDefinition);
            ArgumentNullException.ThrowIfNull(programScopes);

            // The sequence is materialized once, so the count written first and the loop that
            // follows see the same scopes. The count uses BitSizeProgramSlot bits, which is the
            // same width ReadHeader reads it with.
            var scopes = programScopes.ToList();
            writer.WriteBits(scopes.Count, programScopeDefinition.BitSizeProgramSlot);

            foreach (var programScope in scopes)
            {
                WriteProgramScopeHeader(writer, programScopeDefinition, programScope);
            }
        }

        public IBitReader CreateBitReader(IEnumerable<byte> serializedData)
        {
            return new BitReader(new BitContainer(serializedData));
        }

        public void ReadProperty(IBitReader reader, IEditableParameterScope scope, IPropertyDefinition propertyDefinition)
        {
            ArgumentNullException.ThrowIfNull(propertyDefinition);

            var key = new ParameterKey(propertyDefinition);
            IPropertyManager propertyManager = propertyManagersPropertyKindMap[new KindKey(propertyDefinition.Type)];
            try
            {
                // Failures are wrapped the same way as in WriteProperty, with the key in the
                // message.
                propertyManager.ReadValue(reader, scope, key, propertyDefinition);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Failed to read value {0}", key), ex);
            }
        }

        public IEnumerable<ProgramKey> ReadHeader(IBitReader reader, IProdRegsScopeDefinition scopeDefinition)
        {
            ArgumentNullException.ThrowIfNull(reader);
            ArgumentNullException.ThrowIfNull(scopeDefinition);

            var count = reader.ReadBitsAsLong(scopeDefinition.BitSizeProgramSlot);
            // A stored count of zero is read as the full range 2^BitSizeProgramSlot. For example,
            // with 3 bits a zero means 8 programs, so the returned list is never empty.
            count = count == 0 ? (int)Math.Pow(2, scopeDefinition.BitSizeProgramSlot) : count;

            var keys = new List<ProgramKey>();
            for (var i = 0; i < count; i++)
            {
                // Each entry is a slot index into ValidProgramSlots followed by a template index,
                // in the order WriteProgramScopeHeader writes them. A slot index past the end of
                // ValidProgramSlots throws IndexOutOfRangeException.
                var programSlotIndex = (int)reader.ReadBitsAsLong(scopeDefinition.BitSizeProgramSlot);
                var programSlot = scopeDefinition.ValidProgramSlots[programSlotIndex];
                var programTemplateIndex = (int)reader.ReadBitsAsLong(scopeDefinition.BitSizeProgramTemplate);
                var programTemplate = scopeDefinition.GetProgramTemplateFromIndex(programTemplateIndex);
                keys.Add(new ProgramKey(programSlot, programTemplate));
            }

            return keys;
        }

        /// <summary>
        /// Writes nothing for a null scope. Otherwise the slot is stored as its position in
        /// ValidProgramSlots, and a slot missing from that array throws ArgumentOutOfRangeException
        /// instead of writing -1.
        /// </summary>
        private static void WriteProgramScopeHeader(IBitWriter writer, IProdRegsScopeDefinition prodRegsScopeDefinition, IProgramParameterScope? programScope)
        {
            if (programScope != null)
            {
                var programSlotIndex = Array.IndexOf(prodRegsScopeDefinition.ValidProgramSlots, programScope.ProgramSlot);
                if (programSlotIndex < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(programScope), FormattableString.Invariant($"The ProgramSlot: {programScope.ProgramSlot} is not recognized."));
                }

                writer.WriteBits(programSlotIndex, prodRegsScopeDefinition.BitSizeProgramSlot);

                var programTemplateIndex = prodRegsScopeDefinition.GetIndexFromProgramTemplate(programScope.ProgramTemplate);
                writer.WriteBits(programTemplateIndex, prodRegsScopeDefinition.BitSizeProgramTemplate);
            }
        }

        /// <summary>
        /// Dictionary key that pairs a KindType with a FormatType. The two constructors let
        /// managers and property definitions produce equal keys for the same pair.
        /// </summary>
        private struct KindKey : IEquatable<KindKey>
        {
            private readonly KindType kind;
            private readonly FormatType format;

            internal KindKey(PropertyType propertyType)
            {
                kind = propertyType.Kind;
                format = propertyType.Format;
            }

            public KindKey(IPropertyManagerMetadata metadata)
            {
                kind = metadata.Kind;
                format = metadata.Format;
            }

            public override int GetHashCode()
            {
                // XOR of the two hashes gives equal keys equal hash codes. Different pairs may
                // collide, and Equals then tells them apart.
                return kind.GetHashCode() ^ format.GetHashCode();
            }

            public override bool Equals(object? obj)
            {
                return obj is KindKey key && Equals(key);
            }

            public bool Equals(KindKey other)
            {
                return kind.Equals(other.kind) && format.Equals(other.format);
            }

            public static bool operator ==(KindKey left, KindKey right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(KindKey left, KindKey right)
            {
                return !(left == right);
            }
        }
    }
}
