using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TelecoilPreferences
{
    /// <summary>
    /// Represents the telecoil preferences module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TelecoilPreferencesModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the TelecoilPreferencesModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public TelecoilPreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Panel content comes from the "Telecoil" configuration section loaded by the view
            // model.
            RegisterViewFactory<TelecoilPreferencesView, TelecoilPreferencesViewModel>("TelecoilPreferencesView", "PreferencePanelRegion");
        }
    }
}
