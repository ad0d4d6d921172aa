/*
 * Sends BLE requests through a medium service bound to one connection id and port, and maps each
 * medium status onto the result of every operation involved. Identification reads a fixed
 * seven-byte reply into a holder, which IdentifyAsync then turns into a dictionary. Batched
 * execution joins the write payloads of all operations into one outgoing buffer. It allows at most
 * one read, which must be last, and hands the reply back to the operations in order. The
 * single-operation helpers wrap one operation in a one-element batch.
 */
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.LoggingInterface;


namespace Syrora.MpHal.Ninjago.Protocol.BLE
{
    public class BleProtocol : IBleProtocol
    {
        private readonly IMediumService mediumService;
        private readonly string connectionId;
        private readonly string port;
        /// <summary>
        /// Null when LoggerProvider.Instance is null, so every log call below goes through the
        /// null-conditional operator.
        /// </summary>
        private readonly ILogger? logger;

        public BleProtocol(IMediumService mediumService, string connectionId, string port)
        {
            this.mediumService = mediumService;
            this.connectionId = connectionId;
            this.port = port;
            this.logger = LoggerProvider.Instance?.GetLogger<BleProtocol>();
        }

        /// <summary>
        /// Failure only throws when the result is on the medium layer and its status code converts
        /// to MediumStatusCode.MediumError. Any other failure returns an empty dictionary, so
        /// callers must handle a result with no keys.
        /// </summary>
        public async Task<Dictionary<string, int>> IdentifyAsync()
        {
            OperationBleIdentification identification = await this.DoIdentifyAsync().ConfigureAwait(false);

            if (!identification.Result.Success)
            {
                if (identification.Result.LayerCode == LayerCode.Medium)
                {
                    var mediumCode = MediumStatusCodeConverter.FromInt(identification.Result.OperationStatusCode);
                    if (mediumCode == MediumStatusCode.MediumError)
                    {
                        throw new NinjagoException(ErrorId.MediumError, false, identification.Result.Message);
                    }
                }
                return new Dictionary<string, int>();
            }

            // FwVersion is listed fourth here but is the seventh byte of the reply; keys are
            // matched by name, not by position.
            return new Dictionary<string, int>
            {
                { "FittingProtocolVersion", identification.FittingProtocolVersion },
                { "FittingMessageProtocolVersion", identification.FittingMessageProtocolVersion },
                { "FittingTransportVersion", identification.FittingTransportVersion },
                { "FwVersion", identification.FwVersion },
                { "FwState0", identification.FwState0 },
                { "FwState1", identification.FwState1 },
                { "NvramFileNumber", identification.NvramFileNumber },
            };
        }

        /// <summary>
        /// Sets Result on every path it returns from: code 0 on the BleTransport layer for success,
        /// code 4 (communication lost) for link timeout or excessive NACKs, and code 2 (medium
        /// error) for a medium error. Any other status throws instead of returning.
        /// </summary>
        async Task<OperationBleIdentification> DoIdentifyAsync()
        {
            var identification = new OperationBleIdentification();
            MediumResponse response = await mediumService.ReadIdentificationAsync(this.connectionId, this.port, 7).ConfigureAwait(false);

            switch (response.Status)
            {
                case MediumResponseStatus.RESPONSE_OK:
                    ByteBuffer buffer = new(response.Data);

                    // The reply is decoded as seven single bytes in fixed order, matching the 7
                    // requested above. Reordering these reads would swap fields.
                    identification.FittingProtocolVersion = buffer.GetByte();
                    identification.FittingMessageProtocolVersion = buffer.GetByte();
                    identification.FittingTransportVersion = buffer.GetByte();
                    identification.FwState0 = buffer.GetByte();
                    identification.FwState1 = buffer.GetByte();
                    identification.NvramFileNumber = buffer.GetByte();
                    identification.FwVersion = buffer.GetByte();
                    identification.Result.SetStatus(0, LayerCode.BleTransport, ErrorId.Undefined);

                    break;


                case MediumResponseStatus.CLNK_RESPONSE_LINK_TIMEOUT:
                case MediumResponseStatus.CLNK_RESPONSE_EXCESSIVE_NACKS:
                    logger?.Warn(() => "--> Ble response Link Nack: " + response.StatusDescription, nameof(DoIdentifyAsync));

                    identification.Result.SetStatus(4, LayerCode.Medium, ErrorId.InstrumentCommunicationLost);
                    break;
                case MediumResponseStatus.MEDIUM_ERROR:
                    logger?.Error("--> Ble response Medium Error: " + response.StatusDescription, nameof(DoIdentifyAsync));

                    identification.Result.SetStatus(2, LayerCode.Medium, ErrorId.MediumError);
                    break;
                default:
                    throw new InvalidOperationException($"Unhandled response status: {response.Status}");
            }
            return identification;
        }

        public Task<IOperationBle> ExecuteAsync(IOperationBle operation)
        {
            return this.ExecuteSingleAsync<IOperationBle>(operation);
        }

        /// <summary>
        /// Null throws ArgumentNullException, and an empty array throws from Last(). In both cases
        /// nothing is sent.
        /// </summary>
        public async Task<IOperationBle[]> ExecuteAsync(params IOperationBle[] operations)
        {
            ArgumentNullException.ThrowIfNull(operations);

            var lastOperation = operations.Last();
            IOperationBle? readOperation = null;

            ByteBuffer outgoingBuffer = new ByteBuffer();
            // Payloads are appended in array order, so the request bytes follow the caller's
            // ordering. IsRead throws for message types other than FirmwareRead and FirmwareWrite.
            foreach (var operation in operations)
            {
                if (operation.ContributeWriteSize != 0)
                {
                    operation.AppendPayload(outgoingBuffer);
                }
                if (operation.IsRead())
                {
                    readOperation = operation;
                    // A read that is not the last operation aborts the batch before any send. This
                    // also means at most one read can reach the send.
                    if (lastOperation != operation)
                    {
                        throw new InvalidOperationException("Invalid operation sequence.");
                    }
                }
            }

            // Without a read, zero reply bytes are expected. For example, one
            // OperationBleFirmwareRead with ReadLength 16 asks for 16 bytes.
            int receiveExpectedCount = readOperation?.ContributeReadSize ?? 0;
            logger?.Debug(() => "BLE request --> 0x" + BitConverter.ToString(outgoingBuffer.ToArray()).Replace("-", ", 0x"));
            MediumResponse response = await mediumService.SendReceiveAsync(this.connectionId, this.port, outgoingBuffer.ToArray(), receiveExpectedCount).ConfigureAwait(false);

            // Every operation in the batch gets the same status, because the whole batch is one
            // exchange. An unknown status throws after the exchange has already happened.
            switch (response.Status)
            {
                case MediumResponseStatus.RESPONSE_OK:
                    foreach (var operation in operations)
                    {
                        operation.Result.SetStatus(0, LayerCode.Medium, ErrorId.Undefined);
                    }
                    break;
                case MediumResponseStatus.MEDIUM_ERROR:
                    logger?.Error("--> BLE response Medium Error");
                    foreach (var operation in operations)
                    {
                        operation.Result.SetStatus(2, LayerCode.Medium, ErrorId.MediumError);
                        operation.Result.Message = response.StatusDescription;
                    }
                    break;
                case MediumResponseStatus.CLNK_RESPONSE_EXCESSIVE_NACKS:
                case MediumResponseStatus.CLNK_RESPONSE_LINK_TIMEOUT:
                    logger?.Error( $"--> BLE response error: {response.Status} StatusDescription: {response.StatusDescription}");
                    foreach (var operation in operations)
                    {
                        operation.Result.SetStatus(4, LayerCode.Medium, ErrorId.InstrumentCommunicationLost);
                        operation.Result.Message = response.StatusDescription;
                    }
                    break;
                default:
                    throw new InvalidOperationException($"Unhandled response status: {response.Status}");
            }


            byte[] receiveData = response.Data!; // response.Status == MediumResponseStatus.RESPONSE_OK so Data should not be null by design

            // The reply is parsed only when a read exists and the exchange succeeded, so on
            // failure Data stays unset on the read operation.
            if (readOperation != null && readOperation.Result.Success)
            {
                logger?.Debug(() => "BLE response <-- 0x" + BitConverter.ToString(receiveData.ToArray()).Replace("-", ", 0x"));
                ByteBuffer incomingBuffer = new ByteBuffer(receiveData);

                // All operations read from one shared buffer in array order. Write operations keep
                // the base no-op ExtractPayload, so the trailing read consumes the bytes.
                foreach (var operation in operations)
                {
                    operation.ExtractPayload(incomingBuffer);
                }
            }

            // The same array instance is returned, and its operations have been updated in place.
            return operations;
        }


        public Task<OperationBleFirmwareRead> FirmwareReadAsync(OperationBleFirmwareRead operation)
        {
            return this.ExecuteSingleAsync<OperationBleFirmwareRead>(operation);
        }

        public Task<OperationBleFirmwareWrite> FirmwareWriteAsync(OperationBleFirmwareWrite operation)
        {
            return this.ExecuteSingleAsync<OperationBleFirmwareWrite>(operation);
        }

        /// <summary>
        /// Result.Single() yields the one wrapped operation. The cast throws InvalidCastException
        /// if T does not match its runtime type.
        /// </summary>
        public async Task<T> ExecuteSingleAsync<T>(IOperationBle operation)
        {
            var result = await this.ExecuteAsync(new IOperationBle[] { operation }).ConfigureAwait(false);
            return (T)result.Single();
        }
    }
}
