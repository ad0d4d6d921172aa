/*
 * Exposes the scope selection held in a control vector as a read-only scalar variable. Each
 * constructor copies the NV RAM vector's value into primValue, falling back to -1, and builds a
 * nested definition describing a 16-bit big-endian primitive. The three-argument form swaps that
 * definition's locator for one built from a pointer address and the lowest address in the RAM
 * vector. Values leave only through ToPrimValue and MergeTo, while the setters, list, table,
 * conversion, enum, text, copy and export members throw NotSupportedException.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel {
    /// <summary>
    /// Represents a variable for scope selection in control vector.
    /// </summary>
    public class ScopeSelectionVariable : IInternalVariable {
        /// <summary>
        /// Fixed definition behind the variable: its fields are set once in the constructors and
        /// handed out unchanged by the interface members.
        /// </summary>
        class ScopeSelectionVariableDefinition : IVariableDefinition {
            private readonly Converter.VariableConverter converter;
            private readonly Primitive primitive;
            private readonly Storage storage;
            private readonly Locator locator;

            public ScopeSelectionVariableDefinition(IControlVector controlVectorNvRam) {
                var converter = new Converter.VariableConverter();
                // Without an NV RAM value the converter stays empty and gets no value map item.
                if (controlVectorNvRam.Value.HasValue) {
                    converter.AddConverter(new Converter.ValueMapItem { PrimValue = controlVectorNvRam.Value.Value });
                }
                this.converter = converter;
                // Both widths are 16, matching the Extent of 16 reported below.
                primitive = new Primitive { Iwl = 16, Wl = 16 };
                storage = new Storage { Orientation = Endian.Big };

                // A missing NV RAM key gives a ScopeKey of -1.
                locator = new ScopeRecordSelectionRamLocator() { ScopeKey = controlVectorNvRam.Key.GetValueOrDefault(-1) };
            }

            /// <summary>
            /// Runs the NV RAM constructor first for converter, primitive and storage, then
            /// replaces its locator, which a readonly field allows inside a constructor.
            /// </summary>
            public ScopeSelectionVariableDefinition(IControlVector controlVectorRam, IControlVector controlVectorNvRam, int pointerAddress) : this(controlVectorNvRam) {
                // Start address is the lowest address among the RAM vector's control, auxiliary
                // and filler items; for example, addresses 0x40, 0x10 and 0x20 give 0x10.
                var startAddress = Enumerable.Concat(
                    Enumerable.Concat(
                        controlVectorRam.ControlItems.Select(c => c.ControlVariableAddress),
                        controlVectorRam.AuxiliaryItems.Select(a => a.VariableAddress)),
                    controlVectorRam.FillerItems.Select(a => a.VariableAddress)).Min();
                // The RAM vector is read only for this start address, and this locator replaces
                // the ScopeRecordSelectionRamLocator set by the chained constructor.
                locator = new ControlVectorActivationRamLocator() { PointerAddress = pointerAddress, StartAddress = startAddress };
            }

            /// <inheritdoc/>
            string IVariableDefinition.Name { get; }

            /// <inheritdoc/>
            string IVariableDefinition.Path { get; }

            /// <inheritdoc/>
            Node IVariableDefinition.Parent { get; }

            /// <inheritdoc/>
            int IVariableDefinition.Id { get; }

            /// <inheritdoc/>
            IVariableDefinition IVariableDefinition.Prototype { get; }

            /// <inheritdoc/>
            string IVariableDefinition.Kind { get; }

            /// <inheritdoc/>
            int IVariableDefinition.Extent {
                // A fixed width of 16, the same as the primitive widths.
                get {
                    return 16;
                }
            }

            /// <inheritdoc/>
            int[] IVariableDefinition.Dimensions {
                get {
                    // Empty dimensions, distances and extents describe a single scalar rather than
                    // a list or table.
                    return Array.Empty<int>();
                }
            }

            /// <inheritdoc/>
            int[] IVariableDefinition.Distances {
                get {
                    return Array.Empty<int>();
                }
            }

            /// <inheritdoc/>
            int[] IVariableDefinition.Extents {
                get {
                    return Array.Empty<int>();
                }
            }

            /// <inheritdoc/>
            ContentType IVariableDefinition.Content {
                // Content, MemoryTypes, VariableType and Scope can be set but start at their
                // defaults; the getter-only members around them are never assigned and stay null,
                // zero or false.
                get;
                set;
            }

            /// <inheritdoc/>
            MemoryTypes IVariableDefinition.MemoryTypes {
                get;
                set;
            }

            /// <inheritdoc/>
            int IVariableDefinition.TotalCount { get; }

            /// <inheritdoc/>
            int IVariableDefinition.RowCount { get; }

            /// <inheritdoc/>
            int IVariableDefinition.ColumnCount { get; }

            /// <inheritdoc/>
            int IVariableDefinition.Address { get; }

            /// <inheritdoc/>
            int IVariableDefinition.Wo { get; }

            /// <inheritdoc/>
            Primitive IVariableDefinition.Primitive {
                get {
                    return primitive;
                }
            }

            /// <inheritdoc/>
            Storage IVariableDefinition.Storage {
                get {
                    return storage;
                }
            }

            /// <inheritdoc/>
            Access IVariableDefinition.Access { get; }

            /// <inheritdoc/>
            Converter.VariableConverter IVariableDefinition.Converter {
                get {
                    return converter;
                }
            }

            /// <inheritdoc/>
            bool IVariableDefinition.Volatile { get; }

            /// <inheritdoc/>
            VariableTypes IVariableDefinition.VariableType {
                get;
                set;
            }

            /// <inheritdoc/>
            ScopeTypes IVariableDefinition.Scope {
                get;
                set;
            }

            /// <inheritdoc/>
            Locator IVariableDefinition.GetLocator(string entry, bool activate) {
                // Both arguments are ignored; every call returns the locator chosen in the
                // constructor.
                return locator;
            }
        }

        readonly IVariableDefinition definition;
        /// <summary>
        /// Scalar copied from the NV RAM vector at construction, or -1 when that vector had no
        /// value.
        /// </summary>
        readonly int primValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeSelectionVariable"/> class.
        /// </summary>
        /// <param name="controlVectorNvRam">The control vector NV RAM containing the scope selection.</param>
        public ScopeSelectionVariable(IControlVector controlVectorNvRam) {
            // GetValueOrDefault(-1) yields -1 when the NV RAM value is empty; the same vector also
            // feeds the definition's converter and locator.
            primValue = controlVectorNvRam.Value.GetValueOrDefault(-1);
            this.definition = new ScopeSelectionVariableDefinition(controlVectorNvRam);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeSelectionVariable"/> class.
        /// </summary>
        /// <param name="controlVectorRam">The control vector RAM.</param>
        /// <param name="controlVectorNvRam">The control vector NV RAM containing the scope selection.</param>
        /// <param name="pointerAddress">The pointer address for pool visit.</param>
        public ScopeSelectionVariable(IControlVector controlVectorRam, IControlVector controlVectorNvRam, int pointerAddress) {
            primValue = controlVectorNvRam.Value.GetValueOrDefault(-1);
            this.definition = new ScopeSelectionVariableDefinition(controlVectorRam, controlVectorNvRam, pointerAddress);
        }

        /// <inheritdoc/>
        bool IEquatable<IVariable>.Equals(IVariable other) {
            // Equality against another IVariable is not offered and throws.
            throw new NotSupportedException();
        }

        string IVariable.Path { get; }

        string IVariable.Kind { get; }

        VariableTypes IVariable.VariableTypes { get; }

        int[] IVariable.Dimensions { get => Array.Empty<int>(); }

        ContentType IVariable.Content { get; }

        MemoryTypes IVariable.MemoryTypes { get; }

        /// <summary>
        /// Counted as one scalar value, matching the empty dimensions.
        /// </summary>
        int IVariable.Count => 1;

        /// <summary>
        /// Reported as set whatever primValue holds, so even the -1 fallback counts as a value.
        /// </summary>
        bool IVariable.HasValue() {
            return true;
        }

        bool IVariable.HasValue(params int[] indexes) {
            return true;
        }

        bool IVariable.HasAllValues() {
            return true;
        }

        bool IVariable.HasAnyValue() {
            return true;
        }

        /// <summary>
        /// Clear and every setter below throw, so the selection cannot be changed through this
        /// object.
        /// </summary>
        void IVariable.Clear() {
            throw new NotSupportedException();
        }

        void IVariable.Clear(params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetPrimValue(double value, params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetPrimList(double[] values, params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetPrimTable(double[,] values) {
            throw new NotSupportedException();
        }

        double IVariable.ToPrimValue(params int[] indexes) {
            // Indexes are ignored and the single stored scalar is returned; an NV RAM value of 3
            // comes back as 3.0.
            return primValue;
        }

        double[] IVariable.ToPrimList(params int[] indexes) {
            // List and table reads are not offered; only the raw scalar from ToPrimValue is.
            throw new NotSupportedException();
        }

        double[,] IVariable.ToPrimTable() {
            throw new NotSupportedException();
        }

        void IVariable.SetConvValue(double value, params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetConvList(double[] values, params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetConvTable(double[,] values) {
            throw new NotSupportedException();
        }

        double IVariable.ToConvValue(params int[] indexes) {
            // Conversion is not applied here; converted reads throw even though the definition
            // carries a converter.
            throw new NotSupportedException();
        }

        double[] IVariable.ToConvList(params int[] indexes) {
            throw new NotSupportedException();
        }

        double[,] IVariable.ToConvTable() {
            throw new NotSupportedException();
        }

        void IVariable.SetEnumValue(string value, params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetEnumList(string[] values, params int[] indexes) {
            throw new NotSupportedException();
        }

        void IVariable.SetEnumTable(string[,] values) {
            throw new NotSupportedException();
        }

        string IVariable.ToEnumValue(params int[] indexes) {
            throw new NotSupportedException();
        }

        string[] IVariable.ToEnumList(params int[] indexes) {
            throw new NotSupportedException();
        }

        string[,] IVariable.ToEnumTable() {
            throw new NotSupportedException();
        }

        void IVariable.SetTextValue(string value) {
            throw new NotSupportedException();
        }

        string IVariable.ToTextValue() {
            throw new NotSupportedException();
        }

        void IVariable.CopyTo(IVariable destination) {
            // Copying out goes only through MergeTo.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fingerprints are compared only when the destination is an internal variable and this
        /// variable has a storage collection. Any other destination just receives the value.
        /// </summary>
        void IVariable.MergeTo(IVariable destination) {
            // The fingerprint check needs an internal destination and a storage collection on this
            // variable; a mismatch throws before anything is written.
            if (destination is IInternalVariable internalDestination) {
                if ((this as IInternalVariable).StorageCollection != null && (this as IInternalVariable).StorageCollection.Fingerprint != internalDestination.StorageCollection.Fingerprint) {
                    throw new InvalidOperationException("Variables are not compatible, fingerprints from the loaded memory maps does not match. Cannot MergeTo.");
                }
            }
            // Writes primValue as a scalar with no indexes, so the destination receives -1 when
            // the NV RAM vector had no value.
            destination.SetPrimValue(primValue);
        }

        XElement IVariable.ToXml(string linkPrefix, ExportValueFormat valueFormat) {
            // Export to XML and JSON is not offered.
            throw new NotSupportedException();
        }

        void IVariable.ToJson(ExportValueFormat valueFormat, Utf8JsonWriter writer) {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        bool IEquatable<IInternalVariable>.Equals(IInternalVariable other) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the nested definition created by whichever constructor ran.
        /// </summary>
        IVariableDefinition IInternalVariable.Definition {
            get {
                return definition;
            }
        }

        IVariableValueStorageCollection IInternalVariable.StorageCollection { get; }

        /// <summary>
        /// The range-checked setter throws like the other setters.
        /// </summary>
        void IInternalVariable.SetPrimValue(double value, bool checkRange, params int[] indexes) {
            throw new NotSupportedException();
        }
    }
}
