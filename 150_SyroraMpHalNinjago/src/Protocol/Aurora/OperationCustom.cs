namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.MpHal.LoggingInterface;
    using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

    /// <summary>
    /// Defines the <see cref="OperationCustom" />. This operation is used to define custom operations that are not a part of the Aurora Architecture
    /// </summary>
    public class OperationCustom : OperationAurora
    {
        /// <summary>
        /// The toErrorId function
        /// </summary>
        private readonly Func<string, CommandStatusCode, ErrorId> toErrorId;

        /// <summary>
        /// The requestPayload
        /// </summary>
        private IEnumerable<byte> requestPayload;

        /// <summary>
        /// The result
        /// </summary>
        private ExecutionResult result = new ExecutionResult();

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationCustom"/> class.
        /// </summary>
        /// <param name="operationCode">The operation code</param>
        /// <param name="toErrorId">the transform function to get the errorId for a given status code</param>
        public OperationCustom(byte operationCode, Func<string, CommandStatusCode, ErrorId> toErrorId)
            : base(operationCode)
        {
            // toErrorId is required because both Result and CheckOperationStatus call it whenever
            // a status code matches.
            Asserter.IsNotNull(toErrorId, nameof(toErrorId));
            this.toErrorId = toErrorId;
        }

        /// <summary>
        ///   Gets or sets the Reference to the ParentHiCommand
        /// </summary>
        public IInternalHICommand ParentHiCommand { get; set; }

        /// <summary>
        ///   Gets or sets the Name
        /// </summary>
        public override string Name { get; set; }

        /// <summary>
        ///   Gets or sets the Codec
        /// </summary>
        public string Codec { get; set; }

        /// <summary>
        ///   Gets and sets the request payload
        /// </summary>
        internal IEnumerable<byte> RequestPayload
        {
            get
            {
                return this.requestPayload;
            }

            set
            {
                this.requestPayload = value;
                // Setting the payload also fixes the write size. For example, a 3-byte payload
                // gives ContributeWriteSize = 3. Assigning null throws here.
                this.ContributeWriteSize = value.Count();
            }
        }

        /// <summary>
        ///   Gets the Result payload
        /// </summary>
        internal IEnumerable<byte> ResultPayload { get; private set; }

        /// <summary>
        ///  Gets or sets the action decoding the result payload
        /// </summary>
        public Action<IEnumerable<byte>> DecodeResponse { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether Concatenable
        /// </summary>
        public bool Concatenable { get; set; }

        /// <summary>
        ///   Gets or sets the length.
        /// </summary>
        public int ResultLength { get; set; }

        /// <inheritdoc />
        public override int ContributeReadSize => 1 + this.ResultLength;

        /// <summary>
        ///     Gets or sets the contribute write size to response message
        /// </summary>
        public override int ContributeWriteSize { get; set; }

        /// <summary>
        /// Gets or sets the checkOperation. Null if not present
        /// </summary>
        public override ICheckOperationAurora CheckOperation { get; set; }

        /// <summary>
        /// <see cref="IOperationAurora.IsConcatenable" />
        /// </summary>
        public override bool IsConcatenable()
        {
            // The concatenation answer comes from configuration instead of the operation-code
            // tables in the base class, so custom codes never throw here.
            return this.Concatenable;
        }

        /// <inheritdoc />
        public override bool CombinedStatus { get; set; }

        /// <inheritdoc />
        public override bool Combinable { get; set; }

        /// <inheritdoc />
        public override ExecutionResult Result
        {
            get => this.result;
            set
            {
                Asserter.IsNotNull(value, nameof(value));

                // Transform the existing status from Operation to Command if there exists a command statusCode corresponding to the status
                this.result = value;
                if (!this.result.Success)
                {
                    var statusCode = this.result.OperationStatusCode;
                    // SingleOrDefault throws if two configured status codes share the same value,
                    // so values in CommandStatusCodes must be unique.
                    var match = this.CommandStatusCodes?.SingleOrDefault(sc => sc.Value == statusCode);
                    if (match != null)
                    {
                        // Re-stamps the status at the Operation layer with a mapped error id;
                        // unmatched failures keep the status as it was set.
                        this.result.SetStatus(statusCode, LayerCode.Operation, this.toErrorId(this.Name, match));
                    }
                }
            }
        }

        /// <summary>
        /// AppendPayload
        /// </summary>
        public override void AppendPayload(ByteBuffer payload)
        {
            // RequestPayload must be set before appending, or ToList throws on null.
            payload.AddBytes(this.RequestPayload.ToList());
        }

        /// <summary>
        /// ExtractPayload
        /// </summary>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // ResultLength 0 reads nothing and leaves ResultPayload as it was. A positive value
            // reads exactly that many bytes, and -1 takes all remaining bytes.
            if (this.ResultLength > 0)
            {
                this.ResultPayload = payload.GetBytes(this.ResultLength);
                // DecodeResponse must be assigned whenever ResultLength is non-zero, since it is
                // invoked without a null check.
                this.DecodeResponse(this.ResultPayload);
            }
            else if (this.ResultLength == -1)
            {
                // The Result is everything remaining in the payload.
                this.ResultPayload = payload.GetRemainingBytes();
                this.DecodeResponse(this.ResultPayload);
            }
        }

        /// <summary>
        ///  Decode the repsonse
        /// </summary>
        /// <param name="response">The response.</param>
        public override void Decode(byte[] response)
        {
            // A failed result skips decoding, so DecodeResponse never sees the payload of a failed
            // reply.
            if (!this.Result.Success)
            {
                return;
            }

            this.ResultPayload = response;
            this.DecodeResponse(this.ResultPayload);
        }

        /// <summary>
        /// Accept
        /// </summary>
        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// IsRead
        /// </summary>
        public override bool IsRead()
        {
            // Custom operations always report non-read, whatever their code, which avoids the base
            // class throwing for codes outside the enum.
            return false;
        }

        /// <inheritdoc />
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            const string unknownOperationStatus = "Unknown status code (";
            var result = new ExecutionResult(statusCode, LayerCode.Operation);
            if (result.Success)
            {
                return result;
            }

            // Default name for a status with no configured match. For example, status 7 gives
            // "Unknown status code (7)".
            var operationStatusName = unknownOperationStatus + statusCode + ")";
            var retry = false;
            var match = this.CommandStatusCodes?.SingleOrDefault(sc => sc.Value == statusCode);
            if (match != null)
            {
                operationStatusName = match.Name;
                retry = match.Retry;

                result.SetStatus(statusCode, LayerCode.Operation, this.toErrorId(this.Name, match));
            }

            result.Message = $"HI command named: {this.Name} failed with following result: {operationStatusName}. Retry status = {retry}";

            // Only non-retryable failures are logged, so failures that will be retried do not
            // produce error log noise.
            if (!result.Retry)
            {
                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
            }

            return result;
        }
    }
}
