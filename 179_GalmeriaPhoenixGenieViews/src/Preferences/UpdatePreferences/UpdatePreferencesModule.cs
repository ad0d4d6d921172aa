using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences.UpdatePreferences
{
    /// <summary>
    /// This module handles updating of the software, firmware, manuals and PDF file.
    /// <para>The module initializes update preferences by registering <see cref="UpdatePreferencesView"/> and <see cref="UpdatePreferencesViewModel"/>.</para>
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class UpdatePreferencesModule : Module
    {
        /// <summary>Initializes the module related data like services and views used by update preferences.</summary>
        /// <param name="moduleSupport">this module's support classes</param>
        [ImportingConstructor]
        public UpdatePreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>Initializes any actions specific to this module.</summary>
        public override void Initialize()
        {
            // Register UI for update preferences.
            RegisterViewFactory<UpdatePreferencesView, UpdatePreferencesViewModel>(
                "UpdatePreferencesView",
                "PreferencePanelRegion");
        }
    }
}
