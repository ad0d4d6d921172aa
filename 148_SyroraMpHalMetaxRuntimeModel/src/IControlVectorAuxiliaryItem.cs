namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Control vector's auxiliary item (a filler definition w/ non-default length).
    /// </summary>
    public interface IControlVectorAuxiliaryItem : System.IEquatable<IControlVectorItem>
                                                 , IGenericValueElement
    {
        /// <summary>
        /// Gets the <see cref="Variable"/> definition of the control vector's auxiliary item.
        /// </summary>
        IVariable Variable { get; }

        /// <summary>
        /// Gets the absolute variable address of the control vector's auxiliary item.
        /// </summary>
        int VariableAddress { get; }

        /// <summary>
        /// Gets or sets the path within the memory map to the control vector's auxiliary item.
        /// </summary>
        string Path { get; }
    }
}
