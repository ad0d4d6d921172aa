namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System;

    /// <summary>
    /// This class is used to build the Check service for the Aurora Architecture. It contains the CheckOperationCustom for check operations
    /// </summary>
    public class CheckOperationCustom : OperationCustom, ICheckOperationAurora
    {
        /// <summary>
        ///     Gets or sets the Parent
        /// </summary>
        public IOperationAurora Parent { get; }

        /// <summary>
        ///     Gets or sets the function containing the logic of the VerifyResult
        /// </summary>
        public Func<bool> VerifyResult { get; set; }

        /// <summary>
        ///     Combined Status field not supported for checkoperations
        /// </summary>
        public override bool CombinedStatus
        {
            // Check operations always report false here, so a check can never share a status byte
            // with its parent operation; setting this throws instead of being silently ignored.
            get => false;
            set => throw new NotSupportedException();
        }

        /// <summary>
        ///     Combined Status field not supported for checkoperations
        /// </summary>
        public override bool Combinable
        {
            // A check operation is never offered for combination with further commands; the setter
            // throws so a caller cannot switch this on by mistake.
            get => false;
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckOperationCustom"/> class.
        /// </summary>
        /// <param name="operationCode">The operation code</param>
        /// <param name="parent">the parent operation</param>
        /// <param name="toErrorId">the transform function to get the errorId for a given status code</param>
        public CheckOperationCustom(byte operationCode, IOperationAurora parent, Func<string, CommandStatusCode, ErrorId> toErrorId)
            : base(operationCode, toErrorId)
        {
            // The parent is fixed at construction and has no setter, so a check stays tied to the
            // operation it was built for.
            this.Parent = parent;
        }

        /// <summary>
        ///     Verify the result of the Aurora Operation
        /// </summary>
        public bool Verify()
        {
            // VerifyResult must be assigned before Verify is called; nothing here supplies a
            // default delegate.
            return this.VerifyResult();
        }
    }
}
