namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Channel ids used for HAL traffic over the cloud transport; they are compared as exact
    /// strings, so casing matters ("HalDetectPort" differs in case from the other detect ids).
    /// </summary>
    internal static class RemoteAssistanceParameters
    {
        /// <summary>
        /// The channel id for control channel.
        /// </summary>
        public const string ControlChannelId = "HALControl";

        /// <summary>
        /// The channel id for hcp detect master.
        /// </summary>
        public const string HcpDetectMasterChannelId = "HALDetectMaster";

        /// <summary>
        /// The channel id for hcp detect slave.
        /// </summary>
        public const string HcpDetectSlaveChannelId = "HALDetectSlave";

        /// <summary>
        /// The channel id for end user detect port.
        /// </summary>
        public const string EndUserDetectPortChannelId = "HalDetectPort";

        /// <summary>
        /// The channel id for cloud channel id 1.
        /// </summary>
        public const string ChannelId1 = "HAL1";

        /// <summary>
        /// The channel id for cloud channel id 2.
        /// </summary>
        public const string ChannelId2 = "HAL2";

        /// <summary>
        /// The groups are kept separate so callers can take all ids, all but control, or only the
        /// two data channels.
        /// </summary>
        private static readonly string[] controlChannelIds = new string[] { ControlChannelId };
        private static readonly string[] hcpDetectChannelIds = new string[] { HcpDetectMasterChannelId, HcpDetectSlaveChannelId };
        private static readonly string[] endUserDetectChannelIds = new string[] { EndUserDetectPortChannelId };
        private static readonly string[] channelIds = new string[] { ChannelId1, ChannelId2 };

        /// <summary>
        /// Order is control, then detect master and slave, then detect port, then HAL1 and HAL2:
        /// six ids in all.
        /// </summary>
        public static IEnumerable<string> AllChannelIds => controlChannelIds
            .Concat(hcpDetectChannelIds)
            .Concat(endUserDetectChannelIds)
            .Concat(channelIds);

        /// <summary>
        /// Same order as AllChannelIds without the control id: five ids.
        /// </summary>
        public static IEnumerable<string> AllButControlChannelIds => hcpDetectChannelIds
            .Concat(endUserDetectChannelIds)
            .Concat(channelIds);

        public static IEnumerable<string> ChannelIds => channelIds;
    }
}
