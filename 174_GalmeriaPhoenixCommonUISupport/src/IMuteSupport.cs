/*
 * Mutes instruments in a fitting session, on both sides or on one side, queries one side's mute
 * state, and stores then restores a session's mute state.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IMuteSupport
{
    void StoreMuteState(string sessionId);

    void RestoreMuteState(string sessionId);

    void SetMuteState(string sessionId, bool muted);

    void SetMuteState(string sessionId, StrictSide side, bool muted);

    bool IsMuted(string sessionId, StrictSide side);
}
