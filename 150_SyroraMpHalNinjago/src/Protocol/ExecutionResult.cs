namespace Syrora.MpHal.Ninjago.Protocol
{
    /// <summary>
    /// Represents the result of an operation or command execution.<br/>
    /// Used to indicate success or failure, along with relevant information such as status codes, error identifiers, and descriptive messages.
    /// </summary>
    public class ExecutionResult
    {
        #region Private members

        private string? message;

        #endregion

        /// <summary>
        /// Gets an integer as a status code. Negative numbers are reserved for internal use in Ninjago. Positive numbers are used for protocol specific layers. 
        /// Zero is success, and all other numbers are for different errors. 
        /// </summary>
        /// <value>
        /// The status code.
        /// </value>
        public virtual int OperationStatusCode { get; protected set; } = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionResult"/> class.
        /// </summary>
        internal ExecutionResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionResult"/> class.
        /// </summary>
        /// <param name="operationStatusCode">The operation status code.</param>
        /// <param name="layerCode">The layer code.</param>
        internal ExecutionResult(int operationStatusCode, LayerCode layerCode = LayerCode.Undefined)
        {
            OperationStatusCode = operationStatusCode;
            LayerCode = layerCode;
        }

        /// <summary>
        /// Gets a layer code indicating where the status information was created.
        /// </summary>
        /// <value>
        /// The layer code.
        /// </value>
        public virtual LayerCode LayerCode { get; protected set; }

        /// <summary>
        /// Gets the layer specific error identifier.
        /// </summary>
        /// <value>
        /// The error identifier.
        /// </value>
        public virtual ErrorId ErrorId { get; protected set; }

        /// <summary>
        /// Gets a human readable description of what went wrong. This is more of a diagnostics tool, than a business functionality.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public virtual string? Message
        {
            get { return message; }
            set
            {
                // A non-blank message on a successful result throws; null or whitespace is always
                // allowed.
                if (Success && !string.IsNullOrWhiteSpace(value))
                {
                    throw new NinjagoException("'Success (OperationStatusCode == 0)' unknown response received - message is not set to any value.");
                }

                message = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ExecutionResult indicates a success or a failure.
        /// </summary>
        /// <value>
        ///   <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public virtual bool Success
        {
            // Only zero is success; both negative and positive codes are failures.
            get { return OperationStatusCode == 0; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether whether it makes sense to retry the command.
        /// </summary>
        public bool Retry { get; set; }

        /// <summary>
        /// Sets the status based on the provided status code, layer code, and optional error identifier, and validates the operation result consistency.
        /// </summary>
        /// <param name="statusCode">The status code indicating the operation's outcome.</param>
        /// <param name="layerCode">The layer code that identifies the layer where the status information was created.</param>
        /// <param name="errorId">The optional layer-specific error identifier detailing any error encountered.</param>
        /// <exception cref="NinjagoException">Thrown when the provided error identifier contradicts a successful status code (0).</exception>
        public virtual void SetStatus(int statusCode, LayerCode layerCode, ErrorId errorId = ErrorId.Undefined)
        {
            // Status and layer are stored before the check, so after a throw the result keeps the
            // new code with the old ErrorId.
            OperationStatusCode = statusCode;
            LayerCode = layerCode;
            // Status 0 with a defined error id counts as contradictory.
            if (Success && errorId != ErrorId.Undefined)
            {
                throw new NinjagoException($"The parsed response is not valid. We expected no errors based on the {nameof(statusCode)} but received the following {nameof(errorId)} = {(int)errorId}");
            }

            ErrorId = errorId;
        }
    }
}
