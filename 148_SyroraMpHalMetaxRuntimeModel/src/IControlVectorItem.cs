namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Control vector's configuration item.
    /// </summary>
    public interface IControlVectorItem : IGenericValueElement, System.IEquatable<IControlVectorItem>
    {
        /// <summary>
        /// Gets the <see cref="ControlVariable"/> definition of the control vector's configuration item.
        /// </summary>
        IVariable ControlVariable { get; }

        /// <summary>
        /// Gets the absolute variable address of the control vector's configuration item.
        /// </summary>
        int ControlVariableAddress { get; }

        /// <summary>
        /// Gets or sets the path within the memory map to the control vector's configuration item.
        /// </summary>
        string ControlPath { get; }
    }
}
