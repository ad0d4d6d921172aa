using System;
using Syrora.SoundStudio.Player.Internal;

namespace Syrora.SoundStudio.Player
{
    /// <summary>
    /// Converts an imported audio file to the program's own sound format.
    /// </summary>
    public interface ISoundFileConverter
    {
        event EventHandler<EventArgs<int>> OnProgress;

        void Break();

        SoundFileConverterResult ToWaveFormat(string source, string destination);
    }
}
