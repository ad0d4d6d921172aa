/*
 * Backs the remote assistance preference panel and leaves its decisions to
 * IRemoteAssistancePreferenceSupport. Unlike the other preference panels, it derives from
 * PreferencePanelViewModelBase rather than the resettable base. AddCommands first registers the
 * condition the support supplies for remote assistance not in use, then loads the
 * "RemoteAssistance" configured commands, so that condition is already registered when they load.
 * HasContentToShow asks the support on every read.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.Preferences;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemoteAssistancePreferences
{
    [Export(typeof(RemoteAssistancePreferencesViewModel), IsSingleton = false)]
    public class RemoteAssistancePreferencesViewModel : PreferencePanelViewModelBase, IContentAware
    {
        private readonly Lazy<IRemoteAssistancePreferenceSupport> remoteAssistancePreferenceSupport;

        [ImportingConstructor]
        public RemoteAssistancePreferencesViewModel(IViewModelSupport viewModelSupport,
                                                    Lazy<IPreferenceManager> preferenceManager,
                                                    Lazy<IRemoteAssistancePreferenceSupport> remoteAssistancePreferenceSupport,
                                                    Lazy<IPreferenceAssemblyRegistry> assemblyRegistry
			) : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.remoteAssistancePreferenceSupport = remoteAssistancePreferenceSupport;
        }

        public bool HasContentToShow
        {
            // Not cached: each read resolves the lazy support and asks it again.
            get { return this.remoteAssistancePreferenceSupport.Value.HasContentToShow(); }
        }

        public bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public event EventHandler IsEnabledChanged;

		protected override void AddCommands()
		{
			base.AddCommands();

			// The Key and Value of this pair are passed to RegisterCondition as they are.
			var raNotInUseCondition = this.remoteAssistancePreferenceSupport.Value.GetConditionForRaNotInUse();

			this.RegisterCondition(raNotInUseCondition.Key, raNotInUseCondition.Value);
			
			this.LoadPreferenceCommandsFromConfigurationFile("RemoteAssistance");
		}

        public override string HelpId
        {
            get { return "Help.36E_MenuPreferences_CustomizeSoftware_RemoteCare"; }
        }
	}

}
