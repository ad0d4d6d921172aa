using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.QuickToolsPreferences
{
    /// <summary>
    /// Represents the quick tools preferences module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class QuickToolsPreferencesModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the QuickToolsPreferencesModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public QuickToolsPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
		}

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Panel content comes from the "QuickTools" configuration section loaded by the view
            // model.
            RegisterViewFactory<QuickToolsPreferencesView, QuickToolsPreferencesViewModel>("QuickToolsPreferencesView", "PreferencePanelRegion");
        }
    }
}
