namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Decode Gatt UTL service Read Payload Data from Instrument.
    /// </summary>
    internal class UtlGattChannelStatus
    {
        private const int RequiredLength = 6;

        /// <summary>
        /// Exactly six bytes: free connections, max channels, then one byte each for channels 0 to
        /// 3.
        /// </summary>
        public UtlGattChannelStatus(IReadOnlyCollection<byte> data)
        {
            if (data.Count != RequiredLength)
            {
                throw new ArgumentException(
                    $"Data input was :{data.Count}, length required: {RequiredLength}");
            }

            FreeUtlConnections = data.ElementAt(0);
            MaxGattChannels = data.ElementAt(1);

            this.ChannelStatus = new UtlChannelStatus[4];
            // Each channel byte holds the status in its top two bits and the last error in its low
            // two; bits 2 to 5 are dropped. For example, 0x42 gives status 1 and error 2.
            this.ChannelStatus[0] = (UtlChannelStatus)(data.ElementAt(2) >> 6);
            this.ChannelStatus[1] = (UtlChannelStatus)(data.ElementAt(3) >> 6);
            this.ChannelStatus[2] = (UtlChannelStatus)(data.ElementAt(4) >> 6);
            this.ChannelStatus[3] = (UtlChannelStatus)(data.ElementAt(5) >> 6);

            this.LastErrors = new LastUtlErrorCode[4];
            this.LastErrors[0] = (LastUtlErrorCode)(data.ElementAt(2) & 0b_00000011);
            this.LastErrors[1] = (LastUtlErrorCode)(data.ElementAt(3) & 0b_00000011);
            this.LastErrors[2] = (LastUtlErrorCode)(data.ElementAt(4) & 0b_00000011);
            this.LastErrors[3] = (LastUtlErrorCode)(data.ElementAt(5) & 0b_00000011);
        }

        /// <summary>
        /// Gets or sets the number of UTL channels available
        /// </summary>
        public int FreeUtlConnections { get; set; }

        /// <summary>
        /// Gets or sets the max GATT UTL Channels
        /// </summary>
        public int MaxGattChannels { get; set; }

        /// <summary>
        /// Gets the channel status.
        /// </summary>
        public UtlChannelStatus[] ChannelStatus { get; }

        public LastUtlErrorCode[] LastErrors { get; }
    }
}
