/*
 * Runtime view of a control vector pointer, backed by an internal variable. It reads and writes
 * the pointer as an integer, and reports keys taken from the ancestors of the variable's
 * definition. The parent's key is the target record, and the grandparent's key is the pointer's
 * own key.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Control vector pointer implementation.
    /// </summary>
    internal class ControlVectorPointer : IControlVectorPointer, IGenericValueElement
    {
        private readonly IInternalVariable pointerVariable;

        internal ControlVectorPointer(IInternalVariable pointerVariable, string pointerPath)
        {
            this.pointerVariable = pointerVariable;
            this.PointerPath = pointerPath;
        }

        public IVariable PointerVariable => this.pointerVariable;

        /// <summary>
        /// Gets the address of the pointer variable .
        /// </summary>
        public int PointerVariableAddress => this.pointerVariable.Definition.Address;

        /// <summary>
        /// Gets the pointer path.
        /// </summary>
        public string PointerPath { get; }

        /// <summary>
        /// Null when the definition is not a Node.
        /// </summary>
        public int? TargetRecordKey => (this.pointerVariable.Definition as Node)?.Parent.Key;

        /// <summary>
        /// Gets or sets the control pointer value.
        /// </summary>
        public int Value
        {
            get
            {
                // An unset pointer reads as -1.
                if (!((IControlVectorPointer)this).PointerVariable.HasValue())
                {
                    return -1;
                }
                return Convert.ToInt32(this.pointerVariable.ToPrimValue());
            }

            set
            {
                ((IControlVectorPointer)this).PointerVariable.SetPrimValue(value);
            }
        }

        public int? Key
        {
            get
            {
                // Two levels up from the variable definition. The null-conditional operators cover
                // a missing variable or definition, but not a missing parent.
                return this.pointerVariable?.Definition?.Parent.Parent.Key;
            }
        }
    }
}
