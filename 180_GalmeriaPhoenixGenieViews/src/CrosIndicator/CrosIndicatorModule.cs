/*
 * Registers the CrosIndicatorView and CrosIndicatorViewModel pair twice in the
 * "ReusablePartRegion" region, once per ear side, and each registration's callback sets the view
 * model's Side.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.CrosIndicator
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class CrosIndicatorModule : Module
    {
        [ImportingConstructor]
        public CrosIndicatorModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The two registrations differ only in view name and side. For example,
            // "CrosIndicatorRightView" yields a view model whose Side is StrictSide.Right.
            base.RegisterViewFactory<CrosIndicatorView, CrosIndicatorViewModel>("CrosIndicatorLeftView", "ReusablePartRegion", vm => Configure(vm, StrictSide.Left));
            base.RegisterViewFactory<CrosIndicatorView, CrosIndicatorViewModel>("CrosIndicatorRightView", "ReusablePartRegion", vm => Configure(vm, StrictSide.Right));
        }

        protected void Configure(CrosIndicatorViewModel vm, StrictSide side)
        {
            vm.Side = side;
        }
    }
}
