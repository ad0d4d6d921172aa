/*
 * Talks to an instrument over SWD through the medium service, sending raw request bytes and
 * returning raw reply bytes without adding any framing or CRC. IdentifyAsync reads a 24-byte
 * identification block, decodes it at fixed offsets and merges in constant entries. Link nacks are
 * only logged unless the identification reply is too short, while medium errors become
 * NinjagoException and unknown statuses become InvalidOperationException.
 */
namespace Syrora.MpHal.Ninjago.Protocol.SWD
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using LoggingInterface;
    using MediumService;
    using ErrorId = Syrora.MpHal.Ninjago.ErrorId;

    /// <summary>
    /// SWD Protocol class.
    /// </summary>
    public class SwdProtocol : ISwdProtocol
    {
        /// <summary>
        /// Size of the identification block; decoding below reads offsets 0 through 23.
        /// </summary>
        private const int IdentificationExtensionBytesLength = 24;
        private readonly IMediumService mediumService;
        private readonly string connectionId;
        private readonly string port;
        private readonly ILogger logger;

        /// <inheritdoc cref="ISwdProtocol.MaxOutgoingSize"/>
        public int MaxOutgoingSize { get; }

        /// <inheritdoc cref="ISwdProtocol.MaxIngoingSize"/>
        public int MaxIngoingSize { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwdProtocol"/> class.
        /// </summary>
        /// <param name="mediumService">Medium service.</param>
        /// <param name="connectionId">Connection id.</param>
        /// <param name="port">Port name.</param>
        public SwdProtocol(IMediumService mediumService, string connectionId, string port)
        {
            this.mediumService = mediumService;
            this.connectionId = connectionId;
            this.port = port;
            // Both limits are read once, at construction; each is 0 when the medium does not
            // report the property.
            MaxOutgoingSize = GetMaxSizeFromMedium(mediumService, connectionId, "MaximumTxPacketSize");
            MaxIngoingSize = GetMaxSizeFromMedium(mediumService, connectionId, "MaximumRxPacketSize");
            logger = LoggerProvider.Instance?.GetLogger<SwdProtocol>();
        }

        /// <inheritdoc cref="ISwdProtocol.IdentifyAsync"/>
        public async Task<Dictionary<string, int>> IdentifyAsync()
        {
            const int ReadLength = IdentificationExtensionBytesLength;
            // Uses the medium's dedicated identification read rather than SendReceiveAsync.
            MediumResponse mrIdentify = await mediumService.ReadIdentificationAsync(this.connectionId, this.port, ReadLength).ConfigureAwait(false);

            switch (mrIdentify.Status)
            {
                case MediumResponseStatus.Success:
                    ByteBuffer responseBuffer = new ByteBuffer(mrIdentify.Data);
                    break;

                // A link nack is logged; without a full identification reply the result is empty,
                // so the instrument counts as not found.
                case MediumResponseStatus.LinkNack:
                    this.logger?.Warn(() => "--> SWD response Link Nack: " + mrIdentify.StatusDescription);
                    if (mrIdentify.Data == null || mrIdentify.Data.Length < IdentificationExtensionBytesLength)
                    {
                        return new Dictionary<string, int>();
                    }

                    break;

                // A medium error is both logged and thrown, so no partial identification is
                // returned.
                case MediumResponseStatus.MediumError:
                    this.logger?.Error("--> SWD response Medium Error: " + mrIdentify.StatusDescription);
                    throw new NinjagoException(ErrorId.MediumError, false, mrIdentify.StatusDescription);

                default:
                    throw new InvalidOperationException($"Unhandled response status: {mrIdentify.Status}");
            }

            // Fields are decoded in host byte order via BitConverter: a 2-byte field at 0, version
            // bytes at 2 and 3, then five UInt32 values at 4, 8, 12, 16 and 20.
            UInt16 dummy1 = BitConverter.ToUInt16(mrIdentify.Data, 0);
            byte MajorVersion = mrIdentify.Data[2];
            byte MinorVersion = mrIdentify.Data[3];
            UInt32 FwbBootState = BitConverter.ToUInt32(mrIdentify.Data, 4);
            UInt32 AppBootState = BitConverter.ToUInt32(mrIdentify.Data, 8);
            UInt32 AppIdentifier = BitConverter.ToUInt32(mrIdentify.Data, 12);
            UInt32 StackIdentifier = BitConverter.ToUInt32(mrIdentify.Data, 16);
            UInt32 StackInteraceAddr = BitConverter.ToUInt32(mrIdentify.Data, 20);
            // The UInt32 casts are unchecked, so values above int.MaxValue come out negative. The
            // last five entries are constants, not reply data; their keys match ones the PIF2
            // IdentifyAsync also returns.
            var extendGetIdent = new Dictionary<string, int>
            {
                { "MajorVersion", MajorVersion},
                { "MinorVersion", MinorVersion},
                { "FwbBootState", (int)FwbBootState},
                { "AppBootState", (int)AppBootState},
                { "AppIdentifier", (int)AppIdentifier},
                { "StackIdentifier", (int)StackIdentifier},
                { "StackIntefaceAddr", (int)StackInteraceAddr},
                { "ChipFamily", 15},
                { "FwVersion", 2},
                { "FwState0", 0xF1},
                { "FwState1", 0x0F},
                { "Pif2FwVersion", 128}
            };

            return extendGetIdent;
        }

        /// <inheritdoc cref="ISwdProtocol.WriteReadAsync"/>
        public async Task<ByteBuffer> WriteReadAsync(byte[] utlRequest, int readLength)
        {
            // The lambda defers building the hex dump until debug logging actually needs it.
            this.logger?.Debug(() => "SWD request --> 0x" + BitConverter.ToString(utlRequest).Replace("-", ", 0x"));

            MediumResponse mediumResponse = await this.mediumService.SendReceiveAsync(this.connectionId, this.port, utlRequest, readLength).ConfigureAwait(false);

            switch (mediumResponse.Status)
            {
                case MediumResponseStatus.Success:
                    this.logger?.Debug(() => "SWD response <-- 0x" + BitConverter.ToString(mediumResponse.Data).Replace("-", ", 0x"));
                    var responseBuffer = new ByteBuffer(mediumResponse.Data);
                    break;

                // A link nack is only logged; whatever Data the medium returned is still wrapped
                // and returned below.
                case MediumResponseStatus.LinkNack:
                    this.logger?.Warn(() => "--> SWD response Link Nack: " + mediumResponse.StatusDescription);
                    break;

                case MediumResponseStatus.MediumError:
                    this.logger?.Error("--> SWD response Medium Error: " + mediumResponse.StatusDescription);
                    throw new NinjagoException(ErrorId.MediumError, false, mediumResponse.StatusDescription);

                default:
                    throw new InvalidOperationException($"Unhandled response status: {mediumResponse.Status}");
            }

            // The caller gets the reply bytes as delivered; this method never checks their length
            // against readLength.
            var result = new ByteBuffer(mediumResponse.Data);

            return result;
        }

        /// <summary>
        /// Blocks on the async property lookup. A missing key yields 0, and an AggregateException
        /// is flattened and rethrown.
        /// </summary>
        private static int GetMaxSizeFromMedium(IMediumService mediumService, string connectionId, string propertyName)
        {
            try
            {
                var mpDictionary = mediumService.GetMediumPropertiesAsync(connectionId).Result;
                if (mpDictionary.TryGetValue(propertyName, out var property))
                {
                    return property.ValueTyped<int>();
                }

                return 0;
            }
            catch (AggregateException ae)
            {
                throw ae.Flatten();
            }
        }
    }
}
