/*
 * Registers a view factory when the module initializes, pairing AudiogramPreferencesView with
 * AudiogramPreferencesViewModel under the name "AudiogramPreferencesView" for the
 * "PreferencePanelRegion" region; the module is exported as a singleton IPhoenixModule.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AudiogramPreferences
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class AudiogramPreferencesModule : Module
    {
        [ImportingConstructor]
        public AudiogramPreferencesModule(IModuleSupport moduleSupport)
          : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<AudiogramPreferencesView, AudiogramPreferencesViewModel>("AudiogramPreferencesView", "PreferencePanelRegion");
        }
    }
}
