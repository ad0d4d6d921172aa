/*
 * Tracks whether any side was connected and whether any side has since disconnected, and marks
 * entry into the REM tool.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IRemSessionSupport
{
    bool WasAnySideConnected { get; }
    bool HasAnySideBeenDisconnected { get; }

    void EnteredRemTool();
}
