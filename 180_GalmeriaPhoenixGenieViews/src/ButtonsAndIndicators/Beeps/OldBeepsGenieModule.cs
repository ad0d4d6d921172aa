/*
 * Registers, as a singleton module export, the older audible indicators module specialised to use
 * BeepsGenieViewModel as its view model.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class OldBeepsGenieModule : OldAudibleIndicatorsModule<BeepsGenieViewModel>
    {
        [ImportingConstructor]
        public OldBeepsGenieModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }
    }
}
