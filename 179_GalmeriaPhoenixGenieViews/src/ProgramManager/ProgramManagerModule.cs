/*
 * Registers the program manager views when the module initializes, chosen by the
 * FeatureName.EPlugin toggle: when it is on, ProgramManagerView goes to the main region and
 * ProgramConfigurationView to the modal dialog region; when it is off, only ProgramManagerViewOld
 * is registered.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    /// <summary>
    /// Exported through the composition attributes as a singleton IPhoenixModule.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class ProgramManagerModule : Module
    {
        [ImportingConstructor]
        public ProgramManagerModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.EPlugin))
            {
                RegisterViewFactory<ProgramManagerView, ProgramManagerViewModel>("ProgramManagerView", "MainRegion", null, null);
                RegisterViewFactory<ProgramConfigurationView, ProgramConfigurationViewModel>("ProgramConfigurationView", "ModalDialogRegion", null, null);
            }
            else
            {
                // Both branches register under the name "ProgramManagerView", so a request for
                // that name gets whichever variant the toggle chose.
                RegisterViewFactory<ProgramManagerViewOld, ProgramManagerViewModelOld>("ProgramManagerView", "MainRegion", null, null);
            }
        }
    }
}
