/*
 * Sends a batch of operation sequences over the PIF2 link as one firmware write followed by one
 * firmware read. It retries on link and transport errors the code treats as transient. The
 * sequences' payloads are joined into one buffer, and their expected response sizes are summed to
 * size the read. On success, the same response data is handed to each sequence in order so it can
 * extract its part. Every sequence ends up with the result of the last attempt, whether it
 * succeeded or not, and identification and link control calls pass straight to the underlying PIF2
 * protocol.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Protocol.PIF2;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class Pif2TransportProtocol : ITransportProtocol
    {
        private readonly IPif2Protocol protocol;
        private readonly ILogger logger;

        internal int MaxNumberOfRetries { get; private set; }

        public string Name { get; } = "PIF2";

        public Pif2TransportProtocol(IPif2Protocol protocol)
        {
            ArgumentNullException.ThrowIfNull(protocol);

            this.protocol = protocol;
            // Counts attempts, not retries: the first call is one of the five.
            MaxNumberOfRetries = 5;
            // The logger can be null when no provider is set, so all logging goes through the
            // null-conditional operator.
            logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        public int IngoingOverhead => 4;

        public int OutgoingOverhead => 15;

        public async Task<IOperationSequence[]> ExecuteAsync(params IOperationSequence[] operations)
        {
            int size = 0;
            var transportPayload = new ByteBuffer();

            // Sequences are written here and extracted later in the same order, so that their
            // response bytes line up.
            foreach (var operation in operations)
            {
                operation.AppendPayload(transportPayload);
                size += operation.ContributeReadSizeIncludingSequenceOverhead;
            }

            OperationPif2FirmwareWrite writeOperation = OperationPif2FirmwareWrite.Create(transportPayload.ToArray());
            // The read size is the sum of each sequence's status byte plus the data bytes of Get
            // sequences.
            OperationPif2FirmwareRead readOperation = OperationPif2FirmwareRead.Create(size);

            bool retry = false;
            int count = 0;
            OperationPif2FirmwareRead response;

            do
            {
                // Both operations are sent again on every attempt; the second result is the read
                // that carries the response.
                IOperationPif2[] result = await protocol.ExecuteAsync(writeOperation, readOperation).ConfigureAwait(false);
                response = (OperationPif2FirmwareRead)result[1];
                count++;

                if (response.Result.Success)
                {
                    foreach (var operation in operations)
                    {
                        // A null buffer is logged for each sequence and skipped, leaving those
                        // sequences without extracted data while the overall result still reports
                        // success.
                        if (response.Data == null)
                        {
                            logger?.Warn(() => $"Data is null for message {response.MessageType} ", nameof(ExecuteAsync));
                        }
                        else
                        {
                            operation.ExtractPayload(response.Data);
                        }
                    }
                    break;
                }
                else
                {
                    // Medium errors choose whether to retry by their code. Ok leaves retry as the
                    // previous attempt set it, and an unknown code throws and ends the call.
                    if (response.Result.LayerCode == LayerCode.Medium)
                    {
                        switch (MediumStatusCodeConverter.FromInt(response.Result.OperationStatusCode))
                        {
                            case MediumStatusCode.Ok:
                                break;
                            case MediumStatusCode.LinkNack:
                                // On a link Nack the PIF2 hardware status is queried and its value
                                // becomes the message. A retry follows only if that query
                                // succeeded and RetryOnPif2HWStatus treats the status as
                                // transient.
                                OperationPif2Status pif2status = await protocol.StatusAsync().ConfigureAwait(false);
                                logger?.Info("PIF2 Status request is sent because PIF2 on HI sent I2C Link Nack", nameof(ExecuteAsync));

                                response.Result.Message = "Pif2 error " + pif2status.Status.ToString();
                                retry = pif2status.Result.Success && RetryOnPif2HWStatus(pif2status.Status);
                                break;
                            case MediumStatusCode.MediumError:
                                retry = false;
                                break;
                            case MediumStatusCode.ResponseWithCrcError:
                                retry = true;
                                break;
                            default:
                                throw new InvalidOperationException("Invalid MediumStatusCode");
                        }
                    }

                    // Transport-layer failures carry a PIF2 hardware status code directly.
                    // Failures on any other layer leave retry as it was, which is false on the
                    // first attempt.
                    if (response.Result.LayerCode == LayerCode.Pif2Transport)
                    {
                        var status = (Pif2StatusRead)response.Result.OperationStatusCode;
                        retry = RetryOnPif2HWStatus(status);
                    }
                }
            }
            while (retry && count < MaxNumberOfRetries);

            // Every sequence gets the final response's result, including a failure once the
            // retries are used up.
            foreach (var operation in operations)
            {
                operation.Result = response.Result;
            }

            return operations;
        }

        public Task<Dictionary<string, int>> IdentifyAsync()
        {
            return protocol.IdentifyAsync();
        }

        /// <summary>
        /// Sends a PIF2 link control (a reset with the boot source, backdoor, clear cause) to the instrument.
        /// </summary>
        public Task ControlAsync(Pif2ControlType controlType)
        {
            return protocol.ControlAsync(controlType);
        }

        public bool IsExtendedIdentificationAvailable(Dictionary<string, int> identification)
        {
            // Reads the PIF2 firmware version entry; the dictionary indexer throws
            // KeyNotFoundException if the entry is absent.
            return identification["Pif2FwVersion"] >= 2;
        }

        /// <summary>
        /// NoError returns false without logging; other statuses are logged. CRC, route, timeout,
        /// Nack, unspecified and sticky errors allow a retry. Configuration, header, size, reset
        /// and no-status cases do not, and neither do unknown values.
        /// </summary>
        private bool RetryOnPif2HWStatus(Pif2StatusRead status)
        {
            if (status == Pif2StatusRead.NoError)
            {
                return false;
            }

            logger?.Error($"PIF2 HW Status Read Error: {status}", nameof(RetryOnPif2HWStatus));

            switch (status)
            {
                case Pif2StatusRead.CrcErrorHeader:
                case Pif2StatusRead.CrcErrorPayload:
                case Pif2StatusRead.RouteError:
                case Pif2StatusRead.TimeoutMcu:
                case Pif2StatusRead.TimeoutI2C:
                case Pif2StatusRead.Nack:
                case Pif2StatusRead.UnspecifiedError:
                case Pif2StatusRead.StickyError:
                    return true;
                case Pif2StatusRead.ProtocolNotEnabled:
                case Pif2StatusRead.InvalidHeader:
                case Pif2StatusRead.TransferModeVsPayload:
                case Pif2StatusRead.TransferModeVsAddress:
                case Pif2StatusRead.BufferSize:
                case Pif2StatusRead.NoStatus:
                case Pif2StatusRead.ResetCmd:
                    return false;
                default:
                    logger?.Error($"Unexpected PIF2 HW Status: {(int)status}", nameof(RetryOnPif2HWStatus));
                    return false;
            }
        }
    }
}
