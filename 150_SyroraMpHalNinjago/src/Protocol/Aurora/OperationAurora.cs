namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Syrora.MpHal.LoggingInterface;

    /// <summary>
    /// <para>The Operation class is a base class for all Operations. Only one Operation can be used in
    /// each message (Operation) forwarded to a chip or via a medium. Operation are per default alone, but they can
    /// be combined via a concatenateable message.
    /// </para>
    /// </summary>
    public abstract class OperationAurora : IOperationAurora
    {
        /// <summary>
        /// The logger
        /// </summary>
        private protected ILogger Logger { get; }

        /// <summary>
        ///     Gets or sets the Name
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        ///     Gets or sets the OperationCode.
        /// </summary>
        public byte OperationCode { get; set; }

        /// <summary>
        ///     Gets or sets ServiceId
        /// </summary>
        public int ServiceId { get; internal set; } = 0xFF;

        /// <summary>
        ///     Gets the expected total amount of bytes needed to complete this Operation (Response Size).
        /// </summary>
        public int TotalContributeSize
        {
            // Both sizes count the operation's share of the message. For example, Copy NVRAM to
            // RAM writes 2 bytes and reads 1 status byte, so the total is 3.
            get { return ContributeWriteSize + ContributeReadSize; }
        }

        /// <summary>
        ///     Gets or sets the maximum number of concatenations
        /// </summary>
        public int MaxConcatenations { get; set; }

        /// <summary>
        ///     Gets or sets the size of the contribution to a write message
        /// </summary>
        public virtual int ContributeWriteSize { get; set; }

        /// <summary>
        ///     Gets or sets the size of the contribution to a read message
        /// </summary>
        public virtual int ContributeReadSize { get; set; }

        /// <summary>
        ///     Gets or sets the collection of Aurora CommandStatusCodes
        /// </summary>
        public IEnumerable<CommandStatusCode> CommandStatusCodes { get; set; }

        /// <summary>
        ///     Gets or sets the result of the execution (on the target).
        /// </summary>
        public virtual ExecutionResult Result { get; set; } = new ExecutionResult();

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationAurora" /> class.
        /// Create the class <see cref="OperationAurora" />.
        /// </summary>
        /// <param name="operationCode">The operation code.</param>
        protected OperationAurora(OperationCodeAurora operationCode)
        {
            this.OperationCode = (byte)operationCode;
            // Only this constructor creates a logger. Operations built from a raw byte code have a
            // null Logger, so every log call in this hierarchy uses the null-conditional form.
            this.Logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationAurora" /> class.
        /// Create the class <see cref="OperationAurora" />.
        /// </summary>
        /// <param name="operationCode">The operation code.</param>
        protected OperationAurora(byte operationCode)
        {
            // No logger is created on this path, so Logger stays null for custom operations unless
            // a subclass supplies one.
            this.OperationCode = operationCode;
        }

        /// <summary>
        ///     Indicate if operation represent a read operation.
        /// </summary>
        /// <returns>true if read operation; otherwise false.</returns>
        public virtual bool IsRead()
        {
            // Codes outside the enum are rejected before the switch, so the switch only ever sees
            // named values.
            if (!Enum.IsDefined(typeof(OperationCodeAurora), (int)this.OperationCode))
            {
                throw new ArgumentOutOfRangeException("Please consider if the operation is a read operation: " + this.OperationCode);
            }

            switch ((OperationCodeAurora)this.OperationCode)
            {
                case OperationCodeAurora.ReadRam:
                case OperationCodeAurora.ReadNvramFile:
                case OperationCodeAurora.RawNvramRead:
                case OperationCodeAurora.ReadNvramFileAndCheckCrc:
                    return true;

                case OperationCodeAurora.GetTargetParams:
                case OperationCodeAurora.GetFileSystemInfo:
                case OperationCodeAurora.GetFileInfo:
                case OperationCodeAurora.WriteRam:
                case OperationCodeAurora.WriteNvramFile:
                case OperationCodeAurora.CopyNvramToRam:
                case OperationCodeAurora.CopyRamToNvram:
                case OperationCodeAurora.CrcCheckNvramFile:
                case OperationCodeAurora.SetDataInRam:
                case OperationCodeAurora.RawNvramWrite:
                case OperationCodeAurora.NvramSetup:
                case OperationCodeAurora.Reset:
                case OperationCodeAurora.Resume:
                case OperationCodeAurora.WriteZipImage:
                case OperationCodeAurora.ImageChecksum:
                case OperationCodeAurora.ForceProgramMode:
                case OperationCodeAurora.VolumeControl:
                case OperationCodeAurora.GpioControl:
                case OperationCodeAurora.WriteNvramFileAndUpdateCrc:
                case OperationCodeAurora.GetFSCrcScratchpadSize:
                    return false;

                case OperationCodeAurora.GetExtendedIdentification:
                default:
                    // Codes 253 and 254 are accepted as non-read operations only when they are
                    // also defined enum values; any other unlisted code, including
                    // GetExtendedIdentification unless it is one of these, throws.
                    if (this.OperationCode == 253 || this.OperationCode == 254)
                    {
                        return false;
                    }

                    throw new ArgumentOutOfRangeException("Please consider if the operation is a read operation: " + this.OperationCode);
            }
        }

        /// <summary>
        ///     Indicate if the operation can be concatenated with another.
        /// </summary>
        /// <returns>true if concatenable; otherwise false.</returns>
        public virtual bool IsConcatenable()
        {
            // Same guard as IsRead: a code not defined in the enum throws instead of defaulting to
            // either answer.
            if (!Enum.IsDefined(typeof(OperationCodeAurora), (int)this.OperationCode))
            {
                throw new ArgumentOutOfRangeException("Please consider if the operation is a concatenable operation: " + this.OperationCode);
            }

            switch ((OperationCodeAurora)this.OperationCode)
            {
                case OperationCodeAurora.GetFileInfo:
                case OperationCodeAurora.ReadRam:
                case OperationCodeAurora.WriteRam:
                case OperationCodeAurora.ReadNvramFile:
                case OperationCodeAurora.WriteNvramFile:
                case OperationCodeAurora.CopyNvramToRam:
                case OperationCodeAurora.CopyRamToNvram:
                case OperationCodeAurora.CrcCheckNvramFile:
                case OperationCodeAurora.SetDataInRam:
                case OperationCodeAurora.RawNvramRead:
                case OperationCodeAurora.RawNvramWrite:
                case OperationCodeAurora.WriteZipImage:
                case OperationCodeAurora.ForceProgramMode:
                case OperationCodeAurora.VolumeControl:
                case OperationCodeAurora.GpioControl:
                case OperationCodeAurora.ReadNvramFileAndCheckCrc:
                case OperationCodeAurora.WriteNvramFileAndUpdateCrc:
                case OperationCodeAurora.GetFSCrcScratchpadSize:
                // RawNvramWriteNoErase appears only in this switch and not in IsRead, so IsRead
                // throws for it unless its value is 253 or 254.
                case OperationCodeAurora.RawNvramWriteNoErase:
                    return true;

                case OperationCodeAurora.GetTargetParams:
                case OperationCodeAurora.GetFileSystemInfo:
                case OperationCodeAurora.NvramSetup:
                case OperationCodeAurora.Reset:
                case OperationCodeAurora.Resume:
                case OperationCodeAurora.ImageChecksum:
                    return false;

                case OperationCodeAurora.GetExtendedIdentification:
                default:
                    // Only 253 and 254 fall through to false here; every other defined code
                    // missing from both case lists throws.
                    if (this.OperationCode == 253 || this.OperationCode == 254)
                    {
                        return false;
                    }

                    throw new ArgumentOutOfRangeException("Please consider if the operation is a Concatenable operation: " + this.OperationCode);
            }
        }

        /// <summary>
        ///     Gets or sets  flag indicating whether the aurora operation and it's sequence status is merged into the same byte
        /// </summary>
        public virtual bool CombinedStatus
        {
            get => false;
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the check operation for the aurora operation - If null, no check operation exists
        /// </summary>
        public virtual ICheckOperationAurora CheckOperation
        {
            // Null means the operation has no check operation. Only subclasses that override this
            // property can attach one.
            get => null;
            set => throw new NotSupportedException();
        }

        /// <summary>
        ///     Gets or sets the flag indicating the operation supports combination with additional commands
        /// </summary>
        public virtual bool Combinable
        {
            // Operations are combinable by default. Check operations override this to false, and
            // custom operations make it settable.
            get => true;
            set => throw new NotSupportedException();
        }

        /// <summary>
        ///     Acceptor for the visitor pattern
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public abstract void Accept(IOperationVisitor visitor);

        /// <summary>
        ///     Appends the payload for this Aurora Operation to the message.
        /// </summary>
        /// <param name="payload">The payload of the message to append the operation to.</param>
        public virtual void AppendPayload(ByteBuffer payload)
        {
        }

        /// <summary>
        ///     Extracts the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public virtual void ExtractPayload(ByteBuffer payload)
        {
        }

        /// <summary>
        ///     Decodes the response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <exception cref="System.NotSupportedException">Always thrown.</exception>
        public virtual void Decode(byte[] response)
        {
            // Decode is for operations that parse a whole response array; the default throws so a
            // missing override is noticed at the call site.
            throw new NotSupportedException();
        }

        /// <summary>
        ///     Extracts the sequence status form the HI Acknowledge
        /// </summary>
        public virtual void ExtractSequenceStatus(ByteBuffer payload)
        {
        }

        /// <summary>
        /// Check if the operation has failed on the target by looking at the returned operation statuscode. Default checks for no errors.
        /// </summary>
        /// <param name="statusCode">The operation status code.</param>
        /// <returns>The result of the the target operation status code check.</returns>
        public virtual ExecutionResult CheckOperationStatus(byte statusCode)
        {
            // LayerCode.Undefined is passed because this base check does not map the status to any
            // particular layer.
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!result.Success)
            {
                // The current loader does not send the operation code in the status message
                result.Message = string.Format(CultureInfo.InvariantCulture, "Unexpected operation status: Operation: {0}", result.OperationStatusCode);
                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
                return result;
            }

            return result;
        }
    }
}
