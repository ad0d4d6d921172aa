using System.ComponentModel;

namespace Syrora.SoundStudio.Player
{
    /// <summary>
    /// The program's own volume in the system mixer.
    /// </summary>
    public interface IVolumeControl : INotifyPropertyChanged
    {
        float MasterVolume { get; set; }

        bool IsMuted { get; set; }
    }
}
