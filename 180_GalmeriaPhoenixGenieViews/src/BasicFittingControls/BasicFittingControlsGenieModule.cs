/*
 * Registers a Genie variant of the basic fitting controls module as a singleton module export. It
 * also turns on the manual adaptation manager.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.BasicFittingControls
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class BasicFittingControlsGenieModule : BasicFittingControlsModule
    {
        /// <summary>
        /// Switches on the manual adaptation manager that the base module shows or hides from this
        /// value.
        /// </summary>
        protected override bool ShowManualAdaptationManager => true;

        [ImportingConstructor]
        public BasicFittingControlsGenieModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }
    }
}
