namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Constants required to communicate with the Utl service for SmartSpeakerModule.
    /// </summary>
    public static class SmartSpeakerModuleUTLServiceConstants
    {
        /// <summary>
        /// Service name for detection, services are SmartSpeakerInfo and <seealso cref="SmartSpeakerInfoChangedEvent"/>
        /// </summary>
        public static readonly string DetectInfoService = "detect_info";
        /// <summary>
        /// Service name for action, services are <seealso cref="ReanalyzeSmartSpeakerInfo"/>
        /// </summary>
        public static readonly string ActionCommandsService = "action_commands";

        /// <summary> Events written as Service.EventName [string]</summary>
        public static readonly string SmartSpeakerInfoChangedEvent = $"{DetectInfoService}.ssm_info_changed";

        /// <summary> Service method written as Service.ServiceMethod [string]</summary>
        public static readonly string ReanalyzeSmartSpeakerInfo = $"{ActionCommandsService}.ssm_info_reanalyze";
    }
}
