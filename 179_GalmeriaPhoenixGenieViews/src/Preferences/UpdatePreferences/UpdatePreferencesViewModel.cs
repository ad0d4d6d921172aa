using System;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences.UpdatePreferences
{
    /// <summary>
    /// Class handling the user interface for the preferences window. This implementation facilitates
    /// the management of user's updates to the currently selected application preferences.
    /// </summary>
    [Export(typeof(UpdatePreferencesViewModel), IsSingleton = false)]
    public class UpdatePreferencesViewModel : ResettablePreferencePanelViewModel
    {
        /// <summary>
        /// Kept lazy so the resource manager is resolved only on first use.
        /// </summary>
        private readonly Lazy<IUiResourceManager> uiResourceManager;

        /// <summary>Initializes a new instance of the <see cref="UpdatePreferencesViewModel"/> class.</summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="preferenceManager">Used to access the user preferences</param>
        /// <param name="assemblyRegistry">Provide access to assembly registry</param>
        /// <param name="uiResourceManager">Lazy accessor for the UI resource manager</param>
        [ImportingConstructor]
        public UpdatePreferencesViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IPreferenceAssemblyRegistry> assemblyRegistry,
            Lazy<IUiResourceManager> uiResourceManager)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
            this.uiResourceManager = uiResourceManager;
        }

        /// <summary>
        /// Adds the commands.
        /// </summary>
        protected override void AddCommands()
        {
            // The base commands are added first. The panel's own preference commands are then
            // loaded from the "Update" section of the configuration file.
            base.AddCommands();
            // The section name must match an entry in the preference configuration file.
            LoadPreferenceCommandsFromConfigurationFile("Update");
        }

        /// <summary>Help ID for this item.</summary>
        /// <value>The help identifier.</value>
        public override string HelpId => "Help.36F_MenuPreferences_CustomizeSoftware_FirmwareTools";
    }
}
