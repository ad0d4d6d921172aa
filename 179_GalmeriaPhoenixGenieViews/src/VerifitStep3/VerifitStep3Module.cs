namespace Galmeria.Phoenix.GenieViews.VerifitStep3
{
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Defines a phoenix module which binds together all functionality related to presenting the verifit finish step view.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitStep3Module : Module
    {
        /// <summary>
        /// Creates a new instance of the <see cref="VerifitStep3Module"/> class.
        /// </summary>
        /// <param name="moduleSupport"></param>
        [ImportingConstructor]
        public VerifitStep3Module(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// (see base)
        /// </summary>
        public override void Initialize()
        {
            // With the toggle on, the step is a reusable part that needs its graph names set. With
            // it off, the old view goes into the main region and no graph names are set.
            if (IsFeatureEnabled(FeatureName.BusinessLogicBitFlow))
            {
                RegisterViewFactory<VerifitStep3View, VerifitStep3ViewModel>(
                    "VerifitStep3View",
                    RegionNames.ReusablePartRegion,
                    (VerifitStep3ViewModel viewModel) => {
                        // These run once for each created view-model, before it is used. Both
                        // sides show the same graph kind and program slot and differ only by ear.
                        viewModel.LeftGraphName = new GraphName(GraphNames.ClfsGraph, StrictSide.Left, ProgramSlot.Slot1Display);
                        viewModel.RightGraphName = new GraphName(GraphNames.ClfsGraph, StrictSide.Right, ProgramSlot.Slot1Display);
                    }
                );
            }
            else
            {
                // The name "VerifitStep3View" must stay the same in both branches, because it is
                // the key used to activate this step.
                RegisterViewFactory<VerifitStep3OldView, VerifitStep3ViewModel>(
                    "VerifitStep3View",
                    RegionNames.MainRegion
                );
            }
        }
    }
}
