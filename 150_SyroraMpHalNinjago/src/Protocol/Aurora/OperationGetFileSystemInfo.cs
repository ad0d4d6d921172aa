namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The <see cref="OperationGetFileSystemInfo" /> class, defines the 'Get FileSystem Info'
    /// </summary>
    public class OperationGetFileSystemInfo : OperationAurora
    {
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public int Version { get; private set; }

        /// <summary>
        /// Gets the revision.
        /// </summary>
        /// <value>The revision.</value>
        public int Revision { get; private set; }

        /// <summary>
        /// Gets the number of files.
        /// </summary>
        /// <value>The number of files.</value>
        public int NumberOfFiles { get; private set; }

        /// <summary>
        /// Gets the size of the NVRA.
        /// </summary>
        /// <value>The size of the NVRA.</value>
        public int NvramSize { get; private set; }

        /// <summary>
        /// Gets the size of the page.
        /// </summary>
        /// <value>The size of the page.</value>
        public int PageSize { get; private set; }

        /// <summary>
        /// Gets the reserved.
        /// </summary>
        /// <value>The reserved.</value>
        public int Reserved { get; private set; }

        /// <summary>
        ///     Gets or sets the contribute read size to response message
        /// </summary>
        public override int ContributeReadSize => 8;

        /// <inheritdoc />
        public override string Name { get; set; } = "Get File System Info";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationGetFileSystemInfo"/> class.
        /// </summary>
        public OperationGetFileSystemInfo()
            : base(OperationCodeAurora.GetFileSystemInfo)
        {
        }

        /// <summary>
        ///     Extracts the payload.
        /// </summary>
        /// <param name="payload">The payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // The reply holds 7 bytes: version, revision, a 2-byte file count, the two size
            // exponents and a reserved byte. With the status byte this gives ContributeReadSize =
            // 8.
            this.Version = payload.GetByte();
            this.Revision = payload.GetByte();
            this.NumberOfFiles = payload.GetUInt16();
            // The NVRAM size and page size arrive as exponents of two. For example, a byte of 17
            // gives 131072. Exponents of 31 or more overflow int.
            this.NvramSize = (int)Math.Pow(2, payload.GetByte());
            this.PageSize = (int)Math.Pow(2, payload.GetByte());
            this.Reserved = payload.GetByte();
        }

        /// <summary>
        ///     Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Checks the operation status.
        /// </summary>
        /// <param name="statusCode">The operation result value.</param>
        /// <returns>Status result. Success indicates status == OK_STATUS</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!result.Success)
            {
                switch ((OperationStatus)result.OperationStatusCode)
                {
                    case OperationStatus.CrcError:
                        result.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: CRC error", result.OperationStatusCode);
                        break;

                    default:
                        // The fallback message omits the status code, unlike the CRC case.
                        result.Message = "Unexpected status";
                        break;
                }

                this.Logger?.Error(result.Message, nameof(CheckOperationStatus));
            }

            return result;
        }
    }
}
