using System;

namespace Syrora.SoundStudio.UI.Services
{
    /// <summary>
    /// What happens to a scene opened for editing.
    /// </summary>
    [Flags]
    public enum SceneEditOptions
    {
        None = 0,
        Activate = 1,
        BringToFront = 2,
        Play = 4,
    }
}
