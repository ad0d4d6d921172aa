namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Decode Gatt UTL service Read Payload Data from Instrument.
    /// </summary>
    internal class UtlGattInfo
    {
        /// <summary>
        /// Two MTU bytes followed by the six status bytes.
        /// </summary>
        private const int RequiredLength = 8;

        private readonly UtlGattChannelStatus gattChannelStatus;

        public UtlGattInfo(ByteBuffer inputData)
        {
            // This is only a minimum check. The status decoder needs exactly six remaining bytes,
            // so any count other than eight still throws.
            if (inputData.Remaining < RequiredLength)
            {
                throw new ArgumentException(
                    $"Data input was :{inputData.Remaining}, minimum length required: {RequiredLength}");
            }

            // Reading the MTU advances the buffer, so the status decoder gets only the bytes that
            // follow.
            this.AdaptationMtu = inputData.GetUInt16();
            this.gattChannelStatus = new UtlGattChannelStatus(inputData.GetRemainingBytes());
        }

        /// <summary>
        /// Gets the max adaptation MTU size supported.
        /// </summary>
        public int AdaptationMtu { get; }

        /// <summary>
        /// Gets the UTL connection status
        /// </summary>
        public IEnumerable<UtlChannelStatus> ChannelStatus => this.gattChannelStatus.ChannelStatus;

        /// <summary>
        /// Gets the UTL connection status
        /// </summary>
        public IEnumerable<LastUtlErrorCode> LastError => this.gattChannelStatus.LastErrors;

        /// <summary>
        /// Gets the max GATT UTL Channels
        /// </summary>
        public int MaxChannels => this.gattChannelStatus.MaxGattChannels;

        /// <inheritdoc />
        public override string ToString() =>
            $"Gatt info - AMTU: {this.AdaptationMtu}, Max Channels {this.MaxChannels}, channel status: {string.Join("-", this.ChannelStatus)}, {string.Join("-", this.LastError)}";
    }
}
