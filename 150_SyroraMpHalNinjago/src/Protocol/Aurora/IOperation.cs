namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Represents an IOperation.
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// The name is used for presenting the name of the operation through logging to a logging file.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Accepts a visitor who traverses a compilation of visitable Operation.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        void Accept(IOperationVisitor visitor);

        /// <summary>
        /// Represents the operation result.
        /// </summary>
        ExecutionResult Result { get; set; }
    }
}
