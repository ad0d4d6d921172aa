namespace Galmeria.Phoenix.BusinessLogic;

using System.Runtime.Serialization;

[DataContract]
[SessionDataContract]
public class RemoteAssistanceSession
{
    [DataMember(Order = 10)]
    public string RemoteAssistanceId { get; set; }

    [DataMember(Order = 20)]
    public string FittingSessionId { get; set; }

    /// <summary>
    /// The ports (USX or MUSX) of each of the selected hearing instruments for cloud.open-instrument-channel.
    /// All messages are relayed via the corresponding channels that are kept open for the duration of the session.
    /// </summary>
    [DataMember(Order = 30)]
    public Sideable<string> SelectedHearingInstrumentsPorts { get; set; }

    /// <summary>
    /// Flag indicating whether the cloud channels to the selected hearing instruments is open or not.
    /// </summary>
    [DataMember(Order = 40)]
    public bool AreCloudChannelsOpen { get; set; }

    [DataMember(Order = 50)]
    public string[] HearingInstrumentBrands { get; set; }

    /// <summary>
    /// The programming states of the hearing instruments that are selected for remote assistance. There may not
    /// exist any hearing instruments entry for a side.
    /// </summary>
    [DataMember(Order = 60)]
    public Sideable<RemoteAssistanceManager.HearingInstrumentProgrammingState?> SelectedHearingInstrumentProgrammingStates { get; set; }

    /// <summary>
    /// Starts with channels closed, empty ports for both sides, no brands and no programming
    /// states, so Copy can read every member without null checks.
    /// </summary>
    public RemoteAssistanceSession(string remoteAssistanceId, string fittingSessionId)
    {
        this.RemoteAssistanceId = remoteAssistanceId;
        this.FittingSessionId = fittingSessionId;
        this.AreCloudChannelsOpen = false;
        this.SelectedHearingInstrumentsPorts = new Sideable<string> { Left = string.Empty, Right = string.Empty };
        // Copy clones this array without a null check, so it must not be set to null.
        this.HearingInstrumentBrands = [];
        this.SelectedHearingInstrumentProgrammingStates = new Sideable<RemoteAssistanceManager.HearingInstrumentProgrammingState?>();
    }

    /// <summary>
    /// The constructor's defaults are overwritten by the initializer. Ports tolerate null, but a
    /// null HearingInstrumentBrands or a null SelectedHearingInstrumentProgrammingStates throws
    /// here. A null ports Sideable becomes a Sideable with null sides, not null.
    /// </summary>
    public RemoteAssistanceSession Copy()
    {
        return new RemoteAssistanceSession(this.RemoteAssistanceId, this.FittingSessionId)
        {
            AreCloudChannelsOpen = this.AreCloudChannelsOpen,
            SelectedHearingInstrumentsPorts = new Sideable<string>
            {
                Left = this.SelectedHearingInstrumentsPorts?.Left,
                Right = this.SelectedHearingInstrumentsPorts?.Right
            },
            HearingInstrumentBrands = (string[])this.HearingInstrumentBrands.Clone(),
            SelectedHearingInstrumentProgrammingStates = new Sideable<RemoteAssistanceManager.HearingInstrumentProgrammingState?>
            {
                Left = this.SelectedHearingInstrumentProgrammingStates.Left,
                Right = this.SelectedHearingInstrumentProgrammingStates.Right
            }
        };
    }
}
