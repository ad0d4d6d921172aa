using Syrora.MpHal.Ninjago.Logging;
using Syrora.MpHal.Ninjago.Protocol.BLE;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    ///     A class for BLE transport protocol
    /// </summary>
    public class BleTransportProtocol : ITransportProtocol
    {
        private readonly IBleProtocol protocol;
        private readonly ILogger? logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BleTransportProtocol" /> class.
        /// </summary>
        /// <param name="protocol">BLE protocol to communicate with the Hearing Instrument</param>
        public BleTransportProtocol(IBleProtocol protocol)
        {
            this.protocol = protocol;
            MaxNumberOfRetries = 3;
            logger = LoggerProvider.Instance?.GetLogger<BleTransportProtocol>();
        }

        /// <inheritdoc />
        /// <remarks> Outgoing overhead is included in the payload. </remarks>
        public int IngoingOverhead => 1;

        /// <inheritdoc />
        /// <remarks> Outgoing overhead is included in the payload. </remarks>
        public int OutgoingOverhead => 1;

        /// <summary>
        /// Gets the maximum number of retries.
        /// </summary>
        /// <value>
        /// The maximum number of retries.
        /// </value>
        public int MaxNumberOfRetries { get; private set; }

        /// <inheritdoc />
        public string Name { get; } = "BLE";

        /// <inheritdoc />
        public async Task<IOperationSequence[]> ExecuteAsync(params IOperationSequence[] operations)
        {
            // All sequences are packed into a single BLE write followed by a single read. The
            // expected read length is the sum of what each sequence contributes, including
            // sequence overhead.
            ByteBuffer payload = new ByteBuffer();
            int readBytes = 0;
            foreach (var operation in operations)
            {
                operation.AppendPayload(payload);
                readBytes += operation.ContributeReadSizeIncludingSequenceOverhead;
            }

            // The same write and read operation objects are reused on every retry.
            var writeOperation = OperationBleFirmwareWrite.Create(payload.ToArray());
            var readOperation = OperationBleFirmwareRead.Create(readBytes);
            var retry = false;
            var count = 0;
            IOperationBleFirmwareRead response;
            do
            {
                var operationsExecuted = await protocol.ExecuteAsync(new IOperationBle[] { writeOperation, readOperation }).ConfigureAwait(false);
                response = (IOperationBleFirmwareRead)operationsExecuted[1];
                count++;
                if (response.Result.Success)
                {
                    foreach (var operation in operations)
                    {
                        // A null Data gives a null Count, so the warning is skipped and
                        // ExtractPayload receives null. Only an empty list logs the warning, once
                        // for each sequence.
                        if (response.Data?.Count == 0)
                        {
                            logger?.Warn(() => $"Data is null or contains zero elements for message {response.MessageType}");
                        }
                        else
                        {
                            operation.ExtractPayload(response.Data);
                        }
                    }
                    break;
                }
                // Only medium-layer failures can set retry. Failures from any other layer end the
                // loop with retry still false.
                if (response.Result.LayerCode == LayerCode.Medium)
                {
                    var mediumStatusCode = MediumStatusCodeConverter.FromInt(response.Result.OperationStatusCode);
                    switch (mediumStatusCode)
                    {
                        case MediumStatusCode.Ok:
                            break;
                        case MediumStatusCode.MediumError:
                        case MediumStatusCode.LinkNack:
                            // We do not want to retry in the case of medium error or LinkNack
                            retry = false;
                            break;
                        case MediumStatusCode.ResponseWithCrcError:
                            // Retry in the case of CRC error
                            retry = true;
                            break;
                        default:
                            throw new InvalidOperationException("Invalid mediumStatusCode");
                    }
                }
            } while (retry && count < MaxNumberOfRetries);

            foreach (var operation in operations)
            {
                // Every sequence gets the result of the last attempt, whether it succeeded or
                // failed.
                operation.Result = response.Result;
            }

            return operations;
        }

        /// <inheritdoc />
        public Task<Dictionary<string, int>> IdentifyAsync()
        {
            return protocol.IdentifyAsync();
        }

        /// <inheritdoc />
        public bool IsExtendedIdentificationAvailable(Dictionary<string, int> identification)
        {
#pragma warning disable 618
            // The key must be present, or the indexer throws KeyNotFoundException.
            return identification["FittingProtocolVersion"] >= 2;
#pragma warning restore 618
        }
    }
}
