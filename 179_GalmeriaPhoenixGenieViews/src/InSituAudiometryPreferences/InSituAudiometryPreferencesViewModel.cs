/*
 * View model for the in-situ audiometry preference panel: it takes reset behaviour and the base
 * commands from ResettablePreferencePanelViewModel, adds the preference commands loaded from the
 * configuration file under the key "InSituAudiometry", and supplies the panel's help topic id.
 */
namespace Galmeria.Phoenix.GenieViews.InSituAudiometryPreferences
{
    using System;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(InSituAudiometryPreferencesViewModel), IsSingleton = false)]
    public class InSituAudiometryPreferencesViewModel : ResettablePreferencePanelViewModel
    {
        [ImportingConstructor]
        public InSituAudiometryPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
        }

        protected override void AddCommands()
        {
            // Base commands are added first, so the configuration-loaded commands come after them.
            base.AddCommands();

            this.LoadPreferenceCommandsFromConfigurationFile("InSituAudiometry");
        }

        public override string HelpId { get { return "Help.36D_MenuPreferences_CustomizeSoftware_InSituAudiometry"; } }
    }
}
