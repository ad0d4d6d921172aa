/*
 * Plays sounds by id from SoundIdList with pause, resume and stop, reports a Status, and holds the
 * looping, volume and mute settings.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface ISoundManager
{
    IList<string> SoundIdList { get; }

    SoundManagerStatus Status { get; }

    bool Looping { get; set; }

    double Volume { get; set; }

    bool IsMuted { get; set; }

    void Play(string soundId);

    void Pause();

    void Resume();

    void Stop();
}
