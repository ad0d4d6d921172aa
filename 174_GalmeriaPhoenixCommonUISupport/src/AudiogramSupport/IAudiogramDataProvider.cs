using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    /// <summary>
    /// This interface solely serves to provide the <see cref="AudiogramToolVM" /> with the required data.
    /// </summary>
    public interface IAudiogramDataProvider
    {
        /// <summary>
        /// Office and session audiograms are separate sets. The session one can differ from the
        /// office one.
        /// </summary>
        SideableAudiogramSet GetOfficeAudiogram();
        SideableAudiogramSet GetSessionAudiogram();
        ObservableSideable<CorrectedAudiogramSet> GetCorrectedAudiogram();
        /// <summary>
        /// A null session id lets the implementation choose the session.
        /// </summary>
        Sideable<AudiogramPoint[]> GetInSituAudiogram(string fittingSessionId = null);
        bool IsBCAudiogramUsed(string fittingSessionId = null);
        /// <summary>
        /// A null session id behaves as for GetInSituAudiogram.
        /// </summary>
        bool GetUseInSituAudiogramSetting(string fittingSessionId = null);
    }
}
