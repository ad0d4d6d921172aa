/*
 * Supplies fixed UTL service settings: retry count and back-off ceiling for opening channels,
 * credit limits and timeouts, plus a settable GATT endpoint.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class UtlServiceConfigurationProvider : IUtlServiceConfigurationProvider
    {
        public int OpenChannelRetryCount => 5;

        public TimeSpan OpenChannelBackOffMax => TimeSpan.FromMilliseconds(500d);

        public int MaxClientCredits => 100;

        public TimeSpan RetrieveCreditTimeout { get; } = TimeSpan.FromSeconds(35);

        public TimeSpan ConnectionCreditTimeout => TimeSpan.FromSeconds(5);

        /// <summary>
        /// Integer division of MaxClientCredits, so 100 credits gives a threshold of 50.
        /// </summary>
        public int ClientCreditThreshold => (MaxClientCredits) / 2;

        public UtlGattEndpoint GattEndpoint { get; set; }
    }
}
