/*
 * Exports the controls preferences module as a singleton IPhoenixModule. Its only change from
 * ControlsPreferencesModule is reporting the feedback indicator as available.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ControlsPreferences
{
    [Export(typeof(Galmeria.Phoenix.Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class ControlsPreferencesGenieModule : ControlsPreferencesModule
    {
        protected override bool IsFeedbackIndicatorAvailable => true;

        [ImportingConstructor]
        public ControlsPreferencesGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }
    }
}
