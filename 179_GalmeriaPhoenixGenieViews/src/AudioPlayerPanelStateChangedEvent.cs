/*
 * Event announcing whether the audio player panel is now expanded or collapsed.
 */
#region
using Galmeria.Phoenix.Application.ApplicationCore;
#endregion

namespace Galmeria.Phoenix.GenieViews
{
    public class AudioPlayerPanelStateChangedEvent : PhoenixEvent<AudioPlayerPanelStateChangedEvent>
    {
        public bool IsAudioPlayerPanelExpanded { get; set; }
    }
}
