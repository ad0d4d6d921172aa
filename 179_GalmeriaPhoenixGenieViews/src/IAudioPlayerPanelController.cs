/*
 * Controls an audio player panel: expand, collapse, toggle, and read whether it is expanded.
 */
namespace Galmeria.Phoenix.GenieViews
{
    public interface IAudioPlayerPanelController
    {
        bool IsAudioPlayerPanelExpanded { get; }

        void ExpandAudioPlayerPanel();
        void CollapseAudioPlayerPanel();
        void ToggleAudioPlayerPanel();
    }
}
