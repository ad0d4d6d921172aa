/*
 * Registers the in-situ audiometry preference panel with the module system, binding its view to
 * its view model under the name "InSituAudiometryPreferencesView" in "PreferencePanelRegion".
 */
namespace Galmeria.Phoenix.GenieViews.InSituAudiometryPreferences
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Exported as a singleton module, so one instance performs this registration.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class InSituAudiometryPreferencesModule : Module
    {
        [ImportingConstructor]
        public InSituAudiometryPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<InSituAudiometryPreferencesView, InSituAudiometryPreferencesViewModel>("InSituAudiometryPreferencesView", "PreferencePanelRegion");
        }
    }
}
