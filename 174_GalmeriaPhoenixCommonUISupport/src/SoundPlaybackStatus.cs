namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Unknown is 0, the default value of this enum.
/// </summary>
public enum SoundPlaybackStatus
{
    /// <summary>An unknown status, status could not be retrieved from underlying implementation.</summary>
    Unknown = 0,

    Stopped = 1,
    Paused = 2,
    Playing = 3,

    /// <summary>Nothing plays: the sound can be started (the personal profile's questionnaire reads it so).</summary>
    Ready = Stopped,
}
