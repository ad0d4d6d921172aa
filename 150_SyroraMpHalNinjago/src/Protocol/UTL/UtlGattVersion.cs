namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Decode Gatt UTL service Read Payload Data from Instrument.
    /// </summary>
    internal class UtlGattVersion
    {
        private const int RequiredLength = 4;

        /// <summary>
        /// Exactly four bytes as two major.minor pairs. For example, bytes 1, 2, 0, 3 give 1.2 and
        /// 0.3.
        /// </summary>
        public UtlGattVersion(IReadOnlyCollection<byte> data)
        {
            if (data.Count != RequiredLength)
            {
                throw new ArgumentException(
                    $"Data input was :{data.Count}, length required: {RequiredLength}");
            }

            this.TransportMessageLayerVersion = new Version(data.ElementAt(0), data.ElementAt(1));
            this.UtlGattAlVersion = new Version(data.ElementAt(2), data.ElementAt(3));
        }

        /// <summary>
        /// Gets or sets the UTL version for the underlying medium service.
        /// </summary>
        public Version TransportMessageLayerVersion { get; set; }

        /// <summary>
        /// Gets or sets UTL version
        /// </summary>
        public Version UtlGattAlVersion { get; set; }
    }
}
