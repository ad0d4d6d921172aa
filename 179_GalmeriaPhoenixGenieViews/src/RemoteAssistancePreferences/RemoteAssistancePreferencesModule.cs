using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemoteAssistancePreferences
{
    /// <summary>
    /// Represents the RemoteAssistance preferences module.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistancePreferencesModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the RemoteAssistancePreferencesModule class.
        /// </summary>
        /// <param name="moduleSupport">The module support.</param>
        [ImportingConstructor]
        public RemoteAssistancePreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Visibility of this panel is decided by the remote assistance support service through
            // HasContentToShow.
            RegisterViewFactory<RemoteAssistancePreferencesView, RemoteAssistancePreferencesViewModel>("RemoteAssistancePreferencesView", "PreferencePanelRegion");
        }
    }
}
