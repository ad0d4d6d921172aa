/*
 * Registers the represcribe settings view and its view model with a view factory, under the name
 * "ReprescribeSettingsView" and the "ModalDialogRegion" region, when this singleton-exported
 * module is initialized.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ReprescribeSettings
{
    /// <summary>
    /// This module is associated with the represcribe settings view 
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ReprescribeSettingsModule : Module
    {
        [ImportingConstructor()]
        public ReprescribeSettingsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<ReprescribeSettingsView, ReprescribeSettingsViewModel>("ReprescribeSettingsView", "ModalDialogRegion");
        }
    }
}
