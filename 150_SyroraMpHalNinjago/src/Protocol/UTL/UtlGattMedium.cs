/*
 * Adapts a GATT connection to the UTL medium interface. ConnectAsync reads the version
 * characteristic, decodes the version and channel information from it, derives the adaptation MTU
 * from the link MTU, and then asks the UTL service to open a channel. Authentication, sending,
 * keep-alive and disconnect are passed straight to the UTL service, which this class also
 * disposes.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Threading.Tasks;
    using MpHal.MediumService;

    internal class UtlGattMedium : IUtlMedium, IDisposable
    {
        private const int AMTUMax = 244;
        private const int AMTUMin = 17;
        private const int GattAlControlByteLength = 1;
        private const int GattOpCodeByteLength = 1;
        private const int GattHandleByteLength = 2;
        /// <summary>
        /// Four bytes of per-packet overhead, subtracted from the capped link MTU.
        /// </summary>
        private const int GattOverhead = GattAlControlByteLength + GattOpCodeByteLength + GattHandleByteLength; // Bytes

        private readonly string connectionId;
        private readonly string port;
        private readonly IUtlService utlService;
        private readonly IGattMedium gattMedium;
        private bool disposed;
        private int mediumAdaptationMtu;
        private readonly Syrora.MpHal.LoggingInterface.ILogger logger;

        /// <inheritdoc/>
        public Task<int> MediumAdaptationMtuAsync(int minimum) => Task.FromResult(this.mediumAdaptationMtu);

        /// <inheritdoc/>
        public UtlVersion Version { get; private set; } = new UtlVersion(new byte[4]);

        public UtlGattMedium(IUtlService utlService, IGattMedium gattMedium, string connectionId, string port)
        {
            this.connectionId = connectionId;
            this.port = port;
            this.gattMedium = gattMedium;
            this.utlService = utlService;
            this.logger = LoggerProvider.Instance?.GetLogger<UtlGattMedium>();
        }

        /// <inheritdoc />
        public async Task<bool> ConnectAsync(
            IUtlPduReceiver<byte[]> utlPduReceiver,
            byte[] versionNumbers)
        {
            var mediumVersion = await this.gattMedium.ReadGattCharacteristicAsync(this.connectionId, this.port, UtlServiceCharacteristic.Service, UtlServiceCharacteristic.Version).ConfigureAwait(false);
            // The version is decoded first, and the same buffer then feeds UtlGattInfo: a 16-bit
            // adaptation MTU followed by exactly six status bytes.
            var buffy = new ByteBuffer(mediumVersion);

            this.Version = new UtlVersion(versionNumbers);
            this.Version.Decode(buffy);

            var gattInfo = new UtlGattInfo(buffy);
            this.logger?.Debug(() => $"{this.Version} {gattInfo}");

            var mtu = await this.gattMedium.GetMtuAsync(this.connectionId, this.port).ConfigureAwait(false);
            // Example: a link MTU of 247 is capped to 244, and subtracting 4 gives 240. If the
            // instrument reports 200, the result is 200. A link MTU of 23 gives 19.
            var maxAdaptationMtuWithOverhead = Math.Min(mtu, AMTUMax);
            var maxAdaptationMtu = maxAdaptationMtuWithOverhead - GattOverhead;
            this.mediumAdaptationMtu = Math.Min(gattInfo.AdaptationMtu, maxAdaptationMtu);
            // A link MTU of 20 gives 16, which is below the minimum and throws before any channel
            // is opened.
            if (this.mediumAdaptationMtu < AMTUMin || this.mediumAdaptationMtu > AMTUMax)
            {
                throw new ArgumentOutOfRangeException($"The adaptation MTU: {this.mediumAdaptationMtu} should be within the range of {AMTUMin} and {AMTUMax}");
            }

            // Uses the channel count and statuses reported by the instrument. The return value
            // reflects only version compatibility, while failures surface as exceptions.
            await this.utlService.EnsureOpenChannelAsync(utlPduReceiver, gattInfo.MaxChannels, gattInfo.ChannelStatus).ConfigureAwait(false);
            return this.Version.IsCompatible;
        }

        /// <inheritdoc />
        public Task<bool> AuthenticateAsync() => this.utlService.AuthenticateAsync();

        /// <inheritdoc />
        public Task SendAsync(byte[] data, bool isFinal) => this.utlService.SendAsync(data);

        /// <inheritdoc/>
        public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod) => this.utlService.SetKeepAlivePeriodAsync(keepAlivePeriod);

        /// <inheritdoc />
        public async Task<bool> DisconnectAsync()
        {
            // Only NinjagoException is turned into false; any other exception propagates.
            try
            {
                await this.utlService.DisconnectAsync().ConfigureAwait(false);
            }
            catch (NinjagoException e)
            {
                this.logger?.Warn("Utl service disconnect failed.", e);
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc cref="Dispose"/>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                // The UTL service is owned here and disposed with this medium.
                this.utlService?.Dispose();
            }

            this.disposed = true;
        }
    }
}
