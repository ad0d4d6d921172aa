/*
 * Registers a factory that pairs MaxWearingTimetableView with MaxWearingTimetableViewModel under
 * the name "MaxWearingTimetableView" for "ReusablePartRegion" when the module initializes; the
 * module is exported as a singleton IPhoenixModule.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.MaxWearingTimetable
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class MaxWearingTimetableModule : Module
    {
        [ImportingConstructor]
        public MaxWearingTimetableModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {            
        }

        public override void Initialize()
        {
            base.RegisterViewFactory<MaxWearingTimetableView, MaxWearingTimetableViewModel>("MaxWearingTimetableView", "ReusablePartRegion");
        }
    }
}
