using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.GraphPreferences
{
    /// <summary>
    /// View Model for the Graph Preferences
    /// </summary>
    [Export(typeof(GraphPreferencesViewModel), IsSingleton = false)]
    public class GraphPreferencesViewModel : ResettablePreferencePanelViewModel
    {
        /// <summary>Initializes a new instance of the <see cref="GraphPreferencesViewModel" /> class.</summary>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="preferenceManager">Used to access the user preferences</param>
        /// <param name="assemblyRegistry">Provide access to assembly registry</param>
        [ImportingConstructor]
        public GraphPreferencesViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry)
            : base(viewModelSupport, preferenceManager, assemblyRegistry)
        {
        }

        /// <summary>
        /// Adds the commands.
        /// </summary>
        protected override void AddCommands()
        {
            // The base commands are added before the panel's own commands.
            base.AddCommands();
            // Loads this panel's commands from the "Graphs" section of the preference
            // configuration file.
            LoadPreferenceCommandsFromConfigurationFile("Graphs");
        }

        /// <summary>Help ID for this item.</summary>
        /// <value>The help identifier.</value>
        public override string HelpId => "Help.35_MenuPreferences_CustomizeSoftware_Graphs";
    }
}
