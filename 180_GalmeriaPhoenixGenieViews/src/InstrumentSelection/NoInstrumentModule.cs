/*
 * Registers the no-instrument view twice in "ReusablePartRegion". The left and right factory names
 * each set the new view model's Side before use.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class NoInstrumentModule : Module
    {
        [ImportingConstructor]
        public NoInstrumentModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The callback runs on each view model the factory creates, fixing it to the left
            // side.
            RegisterViewFactory<NoInstrumentView, NoInstrumentViewModel>("NoInstrumentViewLeft", "ReusablePartRegion", vm =>
            {
                vm.Side = StrictSide.Left;
            });

            RegisterViewFactory<NoInstrumentView, NoInstrumentViewModel>("NoInstrumentViewRight", "ReusablePartRegion", vm =>
            {
                vm.Side = StrictSide.Right;
            });
        }
    }
}
