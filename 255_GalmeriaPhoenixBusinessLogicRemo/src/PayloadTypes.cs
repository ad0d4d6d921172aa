/*
 * Public constant payload type names used to label remote assistance messages. Each value is
 * exactly its member name.
 */
namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Because these are const, their strings are copied into calling assemblies at compile time,
    /// so changing a value requires rebuilding those callers.
    /// </summary>
    public static class PayloadTypes
    {
        public const string SendTextChatMessage = "SendTextChatMessage";
        public const string ManageVisit = "ManageVisit";
        public const string SendHearingInstrumentsDetectionResult = "SendHearingInstrumentsDetectionResult";
        public const string SendHearingInstrumentDetails = "SendHearingInstrumentDetails";
        public const string PartnerConnectionStatusUpdate = "PartnerConnectionStatusUpdate";
        public const string SendFittingData = "SendFittingData";
        public const string RequestFittingData = "RequestFittingData";
        public const string SelectedHearingInstrumentsPair = "SelectedHearingInstrumentsPair";
        public const string SelectedInstrumentsConnectionStatuses = "SelectedInstrumentsConnectionStatuses";
        public const string HalControlCommand = "HalControlCommand";
        public const string VideoControlRestartSession = "VideoControlRestartSession";
    }
}
