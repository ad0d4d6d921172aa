namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Control vector filler item.
    /// </summary>
    public interface IControlVectorFillerItem : System.IEquatable<IControlVectorItem>
                                              , IGenericValueElement
    {
        /// <summary>
        /// Gets the <see cref="Variable"/> definition of the control vector's filler item.
        /// </summary>
        IVariable Variable { get; }

        /// <summary>
        /// Gets the absolute variable address of the control vector's filler item.
        /// </summary>
        int VariableAddress { get; }

        /// <summary>
        /// Gets or sets the path within the memory map to the control vector's filler item.
        /// </summary>
        string Path { get; }
    }
}
