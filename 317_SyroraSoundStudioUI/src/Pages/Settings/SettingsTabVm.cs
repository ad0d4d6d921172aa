using Syrora.SoundStudio.UI.Infrastructure;

namespace Syrora.SoundStudio.UI.Pages.Settings
{
    /// <summary>
    /// A tab of the settings page.
    /// </summary>
    public abstract class SettingsTabVm : LifetimeAwareViewModel
    {
    }
}
