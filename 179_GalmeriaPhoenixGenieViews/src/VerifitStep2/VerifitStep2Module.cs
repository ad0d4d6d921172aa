namespace Galmeria.Phoenix.GenieViews.VerifitStep2
{
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Defines a phoenix module which binds together all functionality related to presenting the verifit Measurement step view.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitStep2Module : Module
    {
        /// <summary>
        /// Creates a new instance of the <see cref="VerifitStep2Module"/> class.
        /// </summary>
        /// <param name="moduleSupport"></param>
        [ImportingConstructor]
        public VerifitStep2Module(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// (see base)
        /// </summary>
        public override void Initialize()
        {
            // This has the same toggle split as the finish step. With it on, the view goes into
            // the reusable part region and graph names are set. With it off, the old view goes
            // into the main region and no graph names are set.
            if (IsFeatureEnabled(FeatureName.BusinessLogicBitFlow))
            {
                RegisterViewFactory<VerifitStep2View, VerifitStep2ViewModel>(
                    "VerifitStep2View",
                    RegionNames.ReusablePartRegion,
                    (VerifitStep2ViewModel viewModel) => {
                        // Both sides show the same graph kind and program slot and differ only by
                        // ear. These are set as each view-model is created.
                        viewModel.LeftGraphName = new GraphName(GraphNames.ClfsGraph, StrictSide.Left, ProgramSlot.Slot1Display);
                        viewModel.RightGraphName = new GraphName(GraphNames.ClfsGraph, StrictSide.Right, ProgramSlot.Slot1Display);
                    }
                );
            }
            else
            {
                // The key "VerifitStep2View" stays the same across both branches so that
                // navigation finds the step either way.
                RegisterViewFactory<VerifitStep2OldView, VerifitStep2ViewModel>(
                    "VerifitStep2View",
                    RegionNames.MainRegion
                );
            }
        }
    }
}
