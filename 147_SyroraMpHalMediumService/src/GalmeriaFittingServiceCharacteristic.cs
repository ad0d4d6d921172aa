/*
 * Holds the UUID strings of six characteristics, and AllValues gathers all six into one read-only
 * list.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService
{
    public static class GalmeriaFittingServiceCharacteristic
    {
        public const string XBleHearingInstrumentId = "F44A04D5-E0C6-4AD7-85D5-87D5AA33C9C6";
        public const string FittingMessageIn        = "E129F344-FC51-4A4A-8C97-08D4326030C6";
        public const string FittingMessageOut       = "8B789F9B-2963-4307-88CE-26D042933800";
        public const string FittingTransportIn      = "4048127C-9DE7-4B8C-968E-8C6995C23800";
        public const string FittingTransportOut     = "6001A31E-EF5E-4F27-A07C-31B9EE328286";
        public const string EsPlatformTargetUid     = "82E7D06B-65DA-4D78-99CB-BAF9635D8E6F";

        /// <summary>
        /// The order differs from the declarations: the four message and transport entries come
        /// first, then XBleHearingInstrumentId and EsPlatformTargetUid, so code relying on position
        /// must follow this order.
        /// </summary>
        public static IReadOnlyList<string> AllValues { get; } = new[]
        {
            FittingMessageIn,
            FittingMessageOut,
            FittingTransportIn,
            FittingTransportOut,
            XBleHearingInstrumentId,
            EsPlatformTargetUid
        };
    }
}
