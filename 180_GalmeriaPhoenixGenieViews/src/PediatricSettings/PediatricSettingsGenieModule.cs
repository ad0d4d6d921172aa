/*
 * Exports the pediatric settings module as a singleton IPhoenixModule. It binds the generic
 * PediatricSettingsModule to PediatricSettingsGenieViewModel and adds no overrides of its own.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PediatricSettingsGenieModule : PediatricSettingsModule<PediatricSettingsGenieViewModel>
    {
        [ImportingConstructor]
        public PediatricSettingsGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }
    }
}
