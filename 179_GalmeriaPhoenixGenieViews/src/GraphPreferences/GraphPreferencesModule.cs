using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.GraphPreferences
{
    /// <summary>
    /// Handles initialisation of Graph Preferences Module and views
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class GraphPreferencesModule : Module
    {
        /// <summary>Initializes the module related data like services and views used by graph preferences.</summary>
        /// <param name="moduleSupport">this module's support classes</param>
        [ImportingConstructor]
        public GraphPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>Initializes the specified module.</summary>
        public override void Initialize()
        {
            // Register UI for Graph preferences
            RegisterViewFactory<GraphPreferencesView, GraphPreferencesViewModel>(
                "GraphPreferencesView",
                "PreferencePanelRegion");
        }
    }
}
