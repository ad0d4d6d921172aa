/*
 * Registers a factory that pairs SoundPerceptionView with SoundPerceptionViewModel under the name
 * "SoundPerceptionView" for "MainRegion"; the module is exported as a singleton IPhoenixModule.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.SoundPerception
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SoundPerceptionModule : Module
    {
        [ImportingConstructor]
        public SoundPerceptionModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<SoundPerceptionView, SoundPerceptionViewModel>("SoundPerceptionView", "MainRegion");
        }
    }
}
