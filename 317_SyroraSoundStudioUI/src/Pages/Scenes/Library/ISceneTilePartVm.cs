using System;
using System.Windows.Input;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.UI.Infrastructure.Navigation;
using Syrora.SoundStudio.UI.Pages.Scenes.Editor;
using Syrora.SoundStudio.UI.Services;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Library
{
    /// <summary>
    /// A tile of the scene library: a scene, or the tile that makes a new scene.
    /// </summary>
    public interface ISceneTilePartVm
    {
    }
}
