/*
 * Backs the quick tools preference panel. It keeps the resettable panel behaviour of its base
 * class, adds the commands from the configuration section "QuickTools" after the base commands,
 * and points help at a fixed quick tools topic.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.QuickToolsPreferences
{
	[Export(typeof(QuickToolsPreferencesViewModel), IsSingleton = false)]
    public class QuickToolsPreferencesViewModel : ResettablePreferencePanelViewModel
    {
        [ImportingConstructor]
        public QuickToolsPreferencesViewModel(IViewModelSupport viewModelSupport,
                                            Lazy<Galmeria.Phoenix.CommonUI.Preferences.IPreferenceManager> preferenceManager,
                                            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
			: base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
        }

		protected override void AddCommands()
		{
			base.AddCommands();

			this.LoadPreferenceCommandsFromConfigurationFile("QuickTools");
		}

        public override string HelpId
        {
            // A constant key, so the help target never depends on panel state.
            get { return "Help.36C_MenuPreferences_CustomizeSoftware_QuickTools"; }
        }
    }
}
