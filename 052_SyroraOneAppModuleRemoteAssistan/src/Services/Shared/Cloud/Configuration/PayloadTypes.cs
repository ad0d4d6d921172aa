/*
 * String-backed set of payload type names that messages carry. The private constructor limits
 * values to the listed properties, and each property creates a new instance per read.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Configuration;

public class PayloadTypes
{
    public string Type { get; }

    private PayloadTypes(string type)
    {
        this.Type = type;
    }

    public static PayloadTypes PartnerConnectionStatusUpdate => new PayloadTypes("PartnerConnectionStatusUpdate");
    public static PayloadTypes SendTextChatMessage => new PayloadTypes("SendTextChatMessage");
    public static PayloadTypes ManageVisit => new PayloadTypes("ManageVisit");
    public static PayloadTypes SendHearingInstrumentsDetectionResult => new PayloadTypes("SendHearingInstrumentsDetectionResult");
    public static PayloadTypes SelectedHearingInstrumentsPair => new PayloadTypes("SelectedHearingInstrumentsPair");
    public static PayloadTypes SelectedInstrumentsConnectionStatuses => new PayloadTypes("SelectedInstrumentsConnectionStatuses");
    public static PayloadTypes VideoControlRestartSession => new PayloadTypes("VideoControlRestartSession");

    /// <summary>
    /// Lets a PayloadTypes be used where a string is expected and yields Type. Converting a null
    /// reference throws NullReferenceException.
    /// </summary>
    public static implicit operator string(PayloadTypes name) => name.ToString();

    public override string ToString()
    {
        return Type;
    }
}
