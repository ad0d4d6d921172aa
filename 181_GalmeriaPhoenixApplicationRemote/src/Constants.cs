namespace Galmeria.Phoenix.Application.RemoteAssistance;

/// <summary>
/// Names shared by the remote-assistance window and the screens shown in it.
/// </summary>
public static class Constants
{
    /// <summary>
    /// The region of the remote-assistance window (RouterView) that shows the current screen.
    /// </summary>
    public const string RemoteAssistanceRegion = "RemoteAssistanceRegion";
}
