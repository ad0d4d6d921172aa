/*
 * Backs a battery protection mode preference panel whose commands come from the configuration
 * section "BatteryProtectionMode", and which keeps the resettable panel behaviour of its base
 * class. Initialize stores the result of the condition
 * "IsBatteryProtectionModePreferenceAvailable" once. HasContentToShow reports that stored value,
 * so it does not change until Initialize runs again.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.BatteryProtectionModePreferences
{
    [Export(typeof(BatteryProtectionModePreferencesViewModel), IsSingleton = false)]
    public class BatteryProtectionModePreferencesViewModel : ResettablePreferencePanelViewModel, IContentAware
    {
        private IViewModelSupport viewModelSupport;

		private bool isBatteryProtectionModeModePreferenceAvailable;

        public bool IsEnabled
        {
            // Always true, so this panel never reports itself as disabled.
            get { return true; }
        }

        public bool HasContentToShow
        {
			get { return isBatteryProtectionModeModePreferenceAvailable; }
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it never meets a null delegate even when
        /// nobody has subscribed.
        /// </summary>
        public event EventHandler IsEnabledChanged = (a, b) => { };

        [ImportingConstructor]
        public BatteryProtectionModePreferencesViewModel(IViewModelSupport viewModelSupport,
                                            Lazy<Galmeria.Phoenix.CommonUI.Preferences.IPreferenceManager> preferenceManager,
                                            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
			: base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.viewModelSupport = viewModelSupport;
        }

		public override void Initialize()
		{
			base.Initialize();

			// This is evaluated after base.Initialize, and the stored value is the only source of
			// HasContentToShow.
			this.isBatteryProtectionModeModePreferenceAvailable = this.EvaluateCondition("IsBatteryProtectionModePreferenceAvailable");
		}

		protected override void AddCommands()
		{
			base.AddCommands();

			this.LoadPreferenceCommandsFromConfigurationFile("BatteryProtectionMode");
		}
    }
}
