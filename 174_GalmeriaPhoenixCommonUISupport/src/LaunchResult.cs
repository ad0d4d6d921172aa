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
    LaunchError,
    // The names 179's ExternalProgramInteractionModule sets after launching a tool (success / the Win32Exception of the launch)
    LaunchSucceeded = Ok,
    Failed = LaunchError
}
