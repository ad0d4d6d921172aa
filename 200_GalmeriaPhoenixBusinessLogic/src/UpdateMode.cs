namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How updates are looked for.
/// </summary>
public enum UpdateMode
{
    LowSpeed,
    Offline,
    OfflineOnly,
    OfflinePreferred,
    Online,
    OnlineFirst,
}
