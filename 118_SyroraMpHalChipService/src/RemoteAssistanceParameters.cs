/*
 * Defines the fixed cloud channel identifiers and groups them into sequences. There is one control
 * channel, two detect channels, one end-user detect channel and two numbered data channels.
 */
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ChipService
{
    internal static class RemoteAssistanceParameters
    {
        public const string ControlChannelId = "HALControl";

        public const string HcpDetectMasterChannelId = "HALDetectMaster";

        public const string HcpDetectSlaveChannelId = "HALDetectSlave";

        public const string EndUserDetectPortChannelId = "HalDetectPort";

        public const string ChannelId1 = "HAL1";

        public const string ChannelId2 = "HAL2";

        /// <summary>
        /// Yields six ids in group order: control, the two detect ids, the end-user detect id, then
        /// HAL1 and HAL2. The chain is built from the private arrays each time the getter runs, so
        /// their declaration order below does not matter.
        /// </summary>
        public static IEnumerable<string> AllChannelIds => controlChannelIds
            .Concat(hcpDetectChannelIds)
            .Concat(endUserDetectChannelIds)
            .Concat(channelIds);
        /// <summary>
        /// The same order as AllChannelIds without the control id, so five ids.
        /// </summary>
        public static IEnumerable<string> AllButControlChannelIds => hcpDetectChannelIds
            .Concat(endUserDetectChannelIds)
            .Concat(channelIds);

        /// <summary>
        /// Only HAL1 and HAL2; the transport uses this to decide which end-user channels open
        /// without a timeout.
        /// </summary>
        public static IEnumerable<string> ChannelIds => channelIds;

        private static readonly string[] controlChannelIds = new string[]
        {
            ControlChannelId,
        };

        private static readonly string[] hcpDetectChannelIds = new string[]
        {
            HcpDetectMasterChannelId,
            HcpDetectSlaveChannelId,
        };

        private static readonly string[] endUserDetectChannelIds = new string[]
        {
            EndUserDetectPortChannelId,
        };

        private static readonly string[] channelIds = new string[]
        {
            ChannelId1,
            ChannelId2,
        };
    }
}
