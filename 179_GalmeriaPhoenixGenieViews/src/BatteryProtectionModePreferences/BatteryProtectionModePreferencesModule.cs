using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.BatteryProtectionModePreferences
{
    /// <summary>
	/// Represents the battery protection mode preferences module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class BatteryProtectionModePreferencesModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the BatteryProtectionModePreferencesModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public BatteryProtectionModePreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // The view model hides this panel unless its availability condition held at
            // initialization.
            RegisterViewFactory<BatteryProtectionModePreferencesView, BatteryProtectionModePreferencesViewModel>("BatteryProtectionModePreferencesView", "PreferencePanelRegion");
        }
    }
}
