namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;

    /// <summary>
    /// Adds definition and storage access to a variable for use inside this library only.
    /// </summary>
    internal interface IInternalVariable : IVariable, IEquatable<IVariable>, IEquatable<IInternalVariable>
    {
        /// <summary>
        /// Gets the variable's definition.
        /// </summary>
        IVariableDefinition Definition { get; }

        /// <summary>
        /// Gets the variable's value storage.
        /// </summary>
        IVariableValueStorageCollection StorageCollection { get; }

        /// <summary>
        /// Sets the value of the variable denoted by the indices.
        /// </summary>
        /// <param name="value">The value to set as primitive value.</param>
        /// <param name="checkRange">The value's range is checked when the flag is true.</param>
        /// <param name="indexes">The indices of the table or list elements. (Optional)</param>
        void SetPrimValue(double value, bool checkRange, params int[] indexes);
    }
}
