namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Control vector pointer definition.
    /// </summary>
    public interface IControlVectorPointer : IGenericValueElement
    {
        /// <summary>
        /// Gets the <see cref="Variable"/> definition of the control vector's pointer variable.
        /// </summary>
        IVariable PointerVariable { get; }

        /// <summary>
        /// Gets the absolute variable address of the control vector's pointer variable.
        /// </summary>
        int PointerVariableAddress { get; }

        /// <summary>
        /// Gets or sets the path within the memory map to the control vector's pointer variable.
        /// </summary>
        string PointerPath { get; }

        /// <summary>
        /// Gets or sets the key of the <see cref="IControlVector"/> configuration this pointer configuration is pointing to.
        /// </summary>
        int? TargetRecordKey { get; }
    }
}
