namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Definition of a program cycle control.
    /// </summary>
    internal interface IProgramCycleControlDefinition
    {
        /// <summary>
        /// Gets the value the cycle control is denoting, within the cycle control vector.
        /// </summary>
        int? ParentKey { get; }

        /// <summary>
        /// Gets the value of the control vector's value. Denotes a discrete configuration within a cycle control vector.
        /// </summary>
        int? Value { get; }
    }
}
