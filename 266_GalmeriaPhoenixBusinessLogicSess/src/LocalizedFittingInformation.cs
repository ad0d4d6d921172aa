using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Sent with SaveSessionDataAsync and SaveInstrumentLoggingData; every entry is typed by
/// LocalizedInformationType.
/// </summary>
[DataContract]
public class LocalizedFittingInformation
{
    /// <summary>
    /// Information that is identical for all programs and both sides. ex: Client profile, instrument name.
    /// </summary>
    [DataMember]
    public LocalizedInformation[] CommonInformation { get; set; }

    /// <summary>
    /// Information that is identical for all programs of a side.
    /// </summary>
    [DataMember]
    public Sideable<LocalizedInformation[]> Information { get; set; }

    /// <summary>
    /// Information per program and side. ex: EXCELL100 or 0.
    /// </summary>
    [DataMember]
    public Sideable<LocalizedInformation[][]> ProgramInformation { get; set; }

    /// <summary>
    /// Quick-view document; its bytes and format are fixed together by the SessionFastViewData
    /// constructor.
    /// </summary>
    [DataMember]
    public SessionFastViewData FastView { get; set; }
}
