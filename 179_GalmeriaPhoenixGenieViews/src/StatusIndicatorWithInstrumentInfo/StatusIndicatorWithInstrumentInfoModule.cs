/*
 * Registers two task-pane status views, a left one and a right one, in the "ReusablePartRegion".
 * Both views share one view model type and are set up through Configure. A feature toggle chooses
 * between the new and the old view class. Concrete subclasses decide whether the adaptation
 * manager step is shown.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.StatusIndicatorWithInstrumentInfo
{
    public abstract class StatusIndicatorWithInstrumentInfoModule : Module
    {
        protected StatusIndicatorWithInstrumentInfoModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        { }

        public override void Initialize()
        {
            // Both branches register the same two names in the same region, so callers find the
            // views by name whichever view class the toggle selects.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.GenieCDMerge))
            {
                RegisterViewFactory<StatusIndicatorWithInstrumentInfoView, StatusIndicatorWithInstrumentInfoViewModel>(
                    "StatusIndicatorWithInstrumentInfoLeftView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Left));

                RegisterViewFactory<StatusIndicatorWithInstrumentInfoView, StatusIndicatorWithInstrumentInfoViewModel>(
                    "StatusIndicatorWithInstrumentInfoRightView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Right));
            }
            else
            {
                RegisterViewFactory<StatusIndicatorWithInstrumentInfoOldView, StatusIndicatorWithInstrumentInfoViewModel>(
                    "StatusIndicatorWithInstrumentInfoLeftView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Left));

                RegisterViewFactory<StatusIndicatorWithInstrumentInfoOldView, StatusIndicatorWithInstrumentInfoViewModel>(
                    "StatusIndicatorWithInstrumentInfoRightView",
                    "ReusablePartRegion",
                    vm => Configure(vm, StrictSide.Right));
            }
        }

        /// <summary>
        /// Runs as the setup callback of each registration, stamping the view model with its side
        /// and the subclass's flag as read at that moment.
        /// </summary>
        protected void Configure(StatusIndicatorWithInstrumentInfoViewModel vm, StrictSide side)
        {
            vm.Side = side;
            vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
        }

        /// <summary>
        /// Supplied by each concrete module and copied into every configured view model.
        /// </summary>
        protected abstract bool ShowAdaptationManagerStep { get; }
    }
}
