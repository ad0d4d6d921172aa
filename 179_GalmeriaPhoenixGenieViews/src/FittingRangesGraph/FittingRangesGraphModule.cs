/*
 * Abstract base for a module that registers the fitting-ranges graph views for one side.
 */
namespace Galmeria.Phoenix.GenieViews.FittingRangesGraph
{
	using Galmeria.Phoenix.Application.BusinessTierFacade;

	using Galmeria.Phoenix.CommonUI;
	using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
	using Galmeria.Phoenix.Composition;

	public abstract class FittingRangesGraphModule : Module
	{
		[ImportingConstructor]
		public FittingRangesGraphModule(IModuleSupport moduleSupport)
		: base(moduleSupport)
		{
		}

		public override void Initialize()
		{
		}

		/// <summary>
		/// Registers two factories for FittingRangesGraphView with view model T in
		/// ReusablePartRegion, both named for Program1. One is a full graph and the other a small
		/// graph with axes hidden. Each factory callback sets the given side on the view model it
		/// creates.
		/// </summary>
		protected void Register<T>(StrictSide side) where T : FittingRangesGraphViewModel
		{
			GraphName graphName = new GraphName("FittingRangesGraph", side, BusinessLogic.ProgramSlot.Program1);
			GraphName graphNameSmall = new GraphName("FittingRangesGraphSmall", side, BusinessLogic.ProgramSlot.Program1);
			this.RegisterViewFactory<FittingRangesGraphView, T>(
				graphName.View,
				"ReusablePartRegion",
				viewModel => (viewModel as FittingRangesGraphViewModel).Side = side);

			this.RegisterViewFactory<FittingRangesGraphView, T>(
				graphNameSmall.View,
				"ReusablePartRegion",
				viewModel => 
				{
					(viewModel as FittingRangesGraphViewModel).Side = side;
					(viewModel as FittingRangesGraphViewModel).ShowAxes = false;
				});
		}
	}
}
