/*
 * Runtime view of one control vector entry, backed by an internal variable. It reads and writes
 * the entry as an integer through that variable. Its Key is taken from the parent of the
 * variable's definition, or of that definition's prototype. Equality and hashing are delegated
 * entirely to the wrapped variable.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Control vector item implementation.
    /// </summary>
    internal class ControlVectorItem : IControlVectorItem, IEquatable<IControlVectorItem>, IGenericValueElement
    {
        private readonly IInternalVariable controlVariable;

        public IVariable ControlVariable => controlVariable;

        /// <summary>
        /// Gets the control variable address.
        /// </summary>
        public int ControlVariableAddress => controlVariable.Definition.Address;

        /// <summary>
        /// Gets the control path.
        /// </summary>
        public string ControlPath { get; private set; }

        /// <summary>
        /// Gets or sets the control value.
        /// </summary>
        public int Value
        {
            get
            {
                // A variable without a value reads as -1 instead of throwing, so callers cannot
                // tell an unset entry from one whose stored value is -1.
                if (!((IControlVectorItem)this).ControlVariable.HasValue())
                {
                    return -1;
                }
                return Convert.ToInt32(((IControlVectorItem)this).ControlVariable.ToPrimValue());
            }

            set
            {
                ((IControlVectorItem)this).ControlVariable.SetPrimValue(value);
            }
        }

        public int? Key { get; }

        internal ControlVectorItem(IInternalVariable controlVariable, string controlPath)
        {
            // Tests only the Ram flag of the definition's memory types. A null definition makes
            // this false and leaves Key null.
            var isInNvram = controlVariable.Definition?.MemoryTypes.HasFlag(MemoryTypes.Ram) ?? false;
            // When the Ram flag is set, the key comes from the definition's own parent; otherwise
            // it comes from the parent of the definition's prototype.
            Key = isInNvram ? controlVariable.Definition?.Parent.Key : controlVariable.Definition?.Prototype?.Parent.Key;
            this.controlVariable = controlVariable;
            ControlPath = controlPath;
        }

        /// <summary>
        /// Two items are equal when they wrap equal variables, whatever their control paths.
        /// </summary>
        public bool Equals(IControlVectorItem other)
        {
            return this.controlVariable.Equals(other.ControlVariable);
        }

        public override int GetHashCode()
        {
            return this.controlVariable.GetHashCode();
        }

        /// <summary>
        /// An argument that is not an IControlVectorItem is compared with the wrapped variable
        /// directly, so an item can equal its own variable.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as IControlVectorItem;
            return item != null ? Equals(item) : this.controlVariable.Equals(obj);
        }

        public override string ToString()
        {
            // Reading Value here yields -1 for an unset variable, as in the getter.
            return $"'{Key}', '{Value}', {((IControlVectorItem)this).ControlVariable.ToEnumValue()}";
        }
    }
}
