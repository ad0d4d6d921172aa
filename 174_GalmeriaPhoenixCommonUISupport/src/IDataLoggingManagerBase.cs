/*
 * Declares how logged data is read and managed: memory sessions per side, fetched by requested ids
 * or as all available, monaural sessions, clearing stored session data, the available tools, a
 * nullable conversation-activity consent flag with its setter, and sound equalizer data per side.
 */
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IDataLoggingManagerBase
{
    Sideable<MemorySession> GetSessions(Sideable<int> sessionIds);

    Sideable<MemorySession[]> GetAllAvailableSessions();

    MemorySession[] GetMonauralMemorySessions();

    void ClearSessionsData();

    string[] GetAvailableTools();

    bool? GetConversationActivityConsent();

    void SetConversationActivityConsent(bool consentGiven);

    Sideable<SoundEqualizerData[]> GetSoundEqualizerData();
}
