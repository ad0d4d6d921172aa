/*
 * Manages a technical mode for each session and side: the available modes, a current setting that
 * may be null, a separately persisted setting, and a reset. Initialize takes a side, but
 * Uninitialize takes only the session id, so it covers the whole session.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Contains technical settings related methods not part of any other managers.</summary>
public interface ITechnicalSettingsManager
{
    void Initialize(string sessionId, StrictSide side);

    TechnicalMode[] GetAvailableSettings(string sessionId, StrictSide side);

    TechnicalMode? GetSetting(string sessionId, StrictSide side);

    void SetSetting(string sessionId, StrictSide side, TechnicalMode setting);

    TechnicalMode? GetPersistedSetting(string sessionId, StrictSide side);

    void PersistSetting(string sessionId, StrictSide side, TechnicalMode setting);

    void Reset(string sessionId, StrictSide side);

    void Uninitialize(string sessionId);
}
