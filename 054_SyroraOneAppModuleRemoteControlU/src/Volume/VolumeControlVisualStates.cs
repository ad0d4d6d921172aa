/*
 * Holds a visual state group name and eight state names as string constants; each state's value
 * equals its member name.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

static class VolumeControlVisualStates
{
    /// <summary>
    /// Its value is the same text as the class name.
    /// </summary>
    public const string GroupName = "VolumeControlVisualStates";
    public const string Disconnected = "Disconnected";
    public const string Connecting = "Connecting";
    public const string Loading = "Loading";
    public const string Ready = "Ready";
    public const string Recovery = "Recovery";
    public const string Disabled = "Disabled";
    public const string Charging = "Charging";
    public const string FullyCharged = "FullyCharged";
}
