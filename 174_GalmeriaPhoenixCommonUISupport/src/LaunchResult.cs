namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Each result has a message key that is shown to the user.
/// </summary>
public enum LaunchResult
{
    [MessageKey("M2158")]
    Ok,
    [MessageKey("M2159")]
    NotAssociated,
    [MessageKey("M2160")]
    DocNotFound,
    [MessageKey("M2161")]
    LaunchError
}
