/*
 * Backs the telecoil preference panel as a resettable preference panel. Its commands are the base
 * commands followed by those loaded from the configuration section "Telecoil", and help points at
 * a fixed telecoil topic.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TelecoilPreferences
{
    [Export(typeof(TelecoilPreferencesViewModel), IsSingleton = false)]
    public class TelecoilPreferencesViewModel : ResettablePreferencePanelViewModel
    {
        [ImportingConstructor]
        public TelecoilPreferencesViewModel(IViewModelSupport viewModelSupport,
                                            Lazy<Galmeria.Phoenix.CommonUI.Preferences.IPreferenceManager> preferenceManager,
                                            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
			: base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
        }

		protected override void AddCommands()
		{
			base.AddCommands();

			this.LoadPreferenceCommandsFromConfigurationFile("Telecoil");
		}

        public override string HelpId
        {
            // A constant key, so the help target never depends on panel state.
            get { return "Help.47_MenuPreferences_FittingDefaults_Telecoil"; }
        }
    }
}
