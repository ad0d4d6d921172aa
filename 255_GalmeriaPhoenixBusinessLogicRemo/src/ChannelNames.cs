/*
 * Constant names for remote assistance message channels, visible only inside this assembly. Each
 * value is the member name except ConnectionStatusMessages.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    internal static class ChannelNames
    {
        public const string TextMessages = "TextMessages";
        /// <summary>
        /// The value is "ConnectionStatus", not the member name, so compare against the constant
        /// rather than the name.
        /// </summary>
        public const string ConnectionStatusMessages = "ConnectionStatus";
        public const string HearingInstrumentsInfo = "HearingInstrumentsInfo";
        public const string FittingData = "FittingData";
        public const string VisitStatus = "VisitStatus";
        public const string DetectedInstruments = "DetectedInstruments";
        public const string VideoControl = "VideoControl";
    }
}
