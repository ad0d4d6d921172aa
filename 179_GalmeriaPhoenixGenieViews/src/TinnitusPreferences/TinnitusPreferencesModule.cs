using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusPreferences
{
    /// <summary>
    /// Represents the tinnitus preferences module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusPreferencesModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the TinnitusPreferencesModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public TinnitusPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Registers the tinnitus panel into the shared preference region; its view model
            // decides through HasContentToShow whether it is shown.
            RegisterViewFactory<TinnitusPreferencesView, TinnitusPreferencesViewModel>("TinnitusPreferencesView", "PreferencePanelRegion");
        }
    }
}
