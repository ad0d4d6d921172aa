/*
 * Builds the live view of one control vector from either a prototype definition or a scope-record
 * instance definition: every control, auxiliary and filler element, plus the optional pointer, is
 * wrapped in a new Variable over the shared storage collection. Callers then reach values by path
 * through the indexer or GetControlVariable, which both check the pointer path before the control
 * items. PointerValue reads and writes the pointer variable as a nullable integer. Enumeration
 * yields the control items only.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The ControlVector.
    /// </summary>
    internal class ControlVector : IControlVector
    {
        /// <summary>
        /// Stays null when the definition has no pointer definition; PointerValue then throws
        /// instead of returning a value.
        /// </summary>
        private readonly IControlVectorPointer pointer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVector"/> class.
        /// </summary>
        /// <param name="controlVectorDefinition">The controlVectorDefinition<see cref="ControlVectorDefinition"/>.</param>
        /// <param name="storageCollection">The storageCollection<see cref="VariableValueStorageCollection"/>.</param>
        internal ControlVector(ControlVectorDefinition controlVectorDefinition, VariableValueStorageCollection storageCollection)
        {
            // Each element gets its own Variable bound to the same storageCollection, so reads and
            // writes go through that storage. ToArray runs the query once, so later path lookups
            // see the same item objects rather than new wrappers.
            this.ControlItems = (from element in controlVectorDefinition.Elements
                                 select new ControlVectorItem(new Variable(element.VariableDefinition, storageCollection), element.ControlPath)).ToArray();

            this.AuxiliaryItems = (from element in controlVectorDefinition.AuxiliaryElements
                                   select new ControlVectorAuxiliaryItem(new Variable(element.VariableDefinition, storageCollection), element.Path)).ToArray();

            this.FillerItems = (from element in controlVectorDefinition.FillerElements
                                select new ControlVectorFillerItem(new Variable(element.VariableDefinition, storageCollection), element.Path)).ToArray();

            // The pointer is optional: it is built only when the definition supplies one, and
            // otherwise left null.
            IControlVectorPointer pointerInstance = null;
            ControlVectorPointerDefinition actualPointer = controlVectorDefinition.PointerDefinition;
            if (actualPointer != null)
            {
                pointerInstance = new ControlVectorPointer(new Variable(actualPointer.VariableDefinition, storageCollection), actualPointer.PointerPath);
            }

            this.pointer = pointerInstance;
            this.Scope = controlVectorDefinition.Scope;
            // A prototype has no scope record or record value, so Record and Value are null here.
            // Only the instance constructor below fills them.
            this.Record = null;
            this.Key = controlVectorDefinition.Key;
            this.Value = null;
            this.AccessCode = controlVectorDefinition.AccessCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlVector"/> class.
        /// </summary>
        /// <param name="controlVectorInstanceDefinition">The controlVectorInstanceDefinition<see cref="ControlVectorInstanceDefinition"/>.</param>
        /// <param name="storageCollection">The storageCollection<see cref="VariableValueStorageCollection"/>.</param>
        internal ControlVector(ControlVectorInstanceDefinition controlVectorInstanceDefinition, VariableValueStorageCollection storageCollection)
        {
            // Same construction as the prototype constructor, but the element lists come from the
            // instance definition.
            this.ControlItems = (from element in controlVectorInstanceDefinition.Elements
                                 select new ControlVectorItem(new Variable(element.VariableDefinition, storageCollection), element.ControlPath)).ToArray();

            this.AuxiliaryItems = (from element in controlVectorInstanceDefinition.AuxiliaryElements
                                   select new ControlVectorAuxiliaryItem(new Variable(element.VariableDefinition, storageCollection), element.Path)).ToArray();

            this.FillerItems = (from element in controlVectorInstanceDefinition.FillerElements
                                select new ControlVectorFillerItem(new Variable(element.VariableDefinition, storageCollection), element.Path)).ToArray();

            IControlVectorPointer pointerInstance = null;
            ControlVectorInstancePointerDefinition actualPointer = controlVectorInstanceDefinition.PointerDefinition;
            if (actualPointer != null)
            {
                pointerInstance = new ControlVectorPointer(new Variable(actualPointer.VariableDefinition, storageCollection), actualPointer.PointerPath);
            }

            this.pointer = pointerInstance;
            this.Scope = controlVectorInstanceDefinition.Scope;
            // These two assignments are the only difference from the prototype constructor: the
            // instance's ScopeRecord and Value are kept.
            this.Record = controlVectorInstanceDefinition.ScopeRecord;
            this.Key = controlVectorInstanceDefinition.Key;
            this.Value = controlVectorInstanceDefinition.Value;
            this.AccessCode = controlVectorInstanceDefinition.AccessCode;
        }

        /// <summary>
        /// Gets the Scope.
        /// </summary>
        public ScopeTypes Scope { get; private set; }

        /// <summary>
        /// Gets the Record.
        /// </summary>
        public string Record { get; private set; }

        /// <summary>
        /// Gets the Key.
        /// </summary>
        public int? Key { get; }

        /// <summary>
        /// Gets the Value.
        /// </summary>
        public int? Value { get; private set; }

        /// <summary>
        /// Gets the ControlItems.
        /// </summary>
        public ICollection<IControlVectorItem> ControlItems { get; private set; }

        /// <summary>
        /// Gets the AuxiliaryItems.
        /// </summary>
        public ICollection<IControlVectorAuxiliaryItem> AuxiliaryItems { get; private set; }

        /// <summary>
        /// Gets the FillerItems.
        /// </summary>
        public ICollection<IControlVectorFillerItem> FillerItems { get; private set; }

        /// <summary>
        /// Gets the Pointer.
        /// </summary>
        public IControlVectorPointer Pointer
        {
            get
            {
                return this.pointer;
            }
        }

        /// <summary>
        /// Gets or sets the PointerValue.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the pointer is null.
        /// </exception>
        public int? PointerValue
        {
            get
            {
                // A missing pointer is an error, while a pointer whose variable holds no value
                // yields null. This lets callers tell "no pointer" apart from "pointer not set".
                if (this.pointer == null)
                {
                    throw new InvalidOperationException("Attempt to access uninitialized pointer");
                }

                var pointerVariable = this.pointer.PointerVariable;

                if (!pointerVariable.HasValue())
                {
                    return null;
                }

                // The empty index array addresses the variable as a scalar. Convert.ToInt32 turns
                // the boxed primitive into an int, so a stored byte 7 comes back as 7.
                return Convert.ToInt32(pointerVariable.ToPrimValue(Array.Empty<int>()));
            }

            set
            {
                if (this.pointer == null)
                {
                    throw new InvalidOperationException("Attempt to access uninitialized pointer");
                }

                var pointerVariable = this.pointer.PointerVariable;

                // A null value clears the pointer variable instead of writing a number. A value
                // such as 3 is stored through SetPrimValue as a scalar.
                if (value.HasValue)
                {
                    pointerVariable.SetPrimValue(value.Value, Array.Empty<int>());
                }
                else
                {
                    pointerVariable.Clear();
                }
            }
        }

        /// <summary>
        /// Gets the AccessCode.
        /// </summary>
        public int AccessCode { get; private set; }

        /// <summary>
        /// Gets the PointerTargetRecordKey.
        /// </summary>
        public int? PointerTargetRecordKey
        {
            get
            {
                return this.pointer.TargetRecordKey;
            }
        }

        /// <summary>
        /// The GetEnumerator.
        /// </summary>
        /// <returns>The <see cref="IEnumerator{IGenericValueElement}"/>.</returns>
        public IEnumerator<IGenericValueElement> GetEnumerator()
        {
            return this.ControlItems.GetEnumerator();
        }

        /// <summary>
        /// Gets or sets the <see cref="int"/> with the specified name.
        /// </summary>
        /// <param name="name">The name<see cref="string"/>.</param>
        /// <exception cref="ArgumentException">
        /// Thrown if element with the name was not found.
        /// </exception>
        public int this[string name]
        {
            get
            {
                // The pointer path is tested first, so if a control item ever shared the pointer's
                // path, the pointer would win and the item would be unreachable by name.
                if (this.pointer != null && this.pointer.PointerPath == name)
                {
                    return this.pointer.Value;
                }

                // Find variable if we are not using the pointer path
                IControlVectorItem element = this.ControlItems.SingleOrDefault(c => c.ControlPath == name);
                // SingleOrDefault returns null when no item has the path, which becomes the
                // ArgumentException below. If two items share the path, it throws its own
                // exception instead.
                if (element == null)
                {
                    throw new ArgumentException("Control element was not found: " + name, nameof(name));
                }

                return element.Value;
            }

            set
            {
                if (this.pointer != null && this.pointer.PointerPath == name)
                {
                    // Returning here stops the setter from going on to look up a control item
                    // after writing the pointer.
                    this.pointer.Value = value;
                    return;
                }

                // Find variable if we are not using the pointer path
                IControlVectorItem element = this.ControlItems.SingleOrDefault(c => c.ControlPath == name);
                if (element == null)
                {
                    throw new ArgumentException("Control element was not found: " + name, nameof(name));
                }

                element.Value = value;
            }
        }

        /// <summary>
        /// Follows the same lookup order as the indexer, but returns the variable itself rather
        /// than its integer value. Callers can use it for reads and writes the indexer does not
        /// expose.
        /// </summary>
        public IVariable GetControlVariable(string name) {
            if (this.pointer != null && this.pointer.PointerPath == name)
            {
                return this.pointer.PointerVariable;
            }

            // Find variable if we are not using the pointer path
            IControlVectorItem element = this.ControlItems.SingleOrDefault(c => c.ControlPath == name);
            if (element == null)
            {
                throw new ArgumentException("Control element was not found: " + name, nameof(name));
            }

            return element.ControlVariable;
        }

        /// <summary>
        /// The GetEnumerator.
        /// </summary>
        /// <returns>The <see cref="IEnumerator"/>.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the generic one, so both yield the same
            // control items.
            return this.GetEnumerator();
        }
    }
}
