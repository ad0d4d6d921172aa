/*
 * Supplies UTL service settings: the retry count and back-off cap for opening a channel, the
 * client credit maximum and threshold, credit timeouts, and a settable GATT endpoint.
 */
using System;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface IUtlServiceConfigurationProvider
    {
        int OpenChannelRetryCount { get; }
        TimeSpan OpenChannelBackOffMax { get; }
        int MaxClientCredits { get; }
        TimeSpan RetrieveCreditTimeout { get; }
        TimeSpan ConnectionCreditTimeout { get; }
        int ClientCreditThreshold { get; }
        UtlGattEndpoint GattEndpoint { get; set; }
    }
}
