/*
 * Registers the HI info acoustics view with its Genie view model under a named region, setting up
 * each view model for direct volume control and naming the instrument, graph, fitting-range and
 * battery sub-views it shows.
 */
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AcousticsPanel;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.AcousticsDropDownPanel.HIInfo
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class HIInfoModule : Module
	{
		[ImportingConstructor]
		public HIInfoModule(IModuleSupport moduleSupport) : base(moduleSupport)
		{
		}

		public override void Initialize()
		{
			// The delegate runs against each GenieHiInfoViewModel the factory supplies, and the
			// final argument is passed as null.
			base.RegisterViewFactory<HIInfoView, GenieHiInfoViewModel>("HIInfoAcousticsView", "ReusablePartRegion", delegate (GenieHiInfoViewModel vm)
			{
				vm.TempSessionOwner = TemporarySessionOwner.CommonOwners.Acoustics;
				vm.AcousticsType = AcousticsType.DirectVolumeControl;
				vm.InstrumentViewName = "SelectedAcousticsInstrumentImage";
				vm.GraphViewName = "AcousticsGraph";
				vm.FittingRangesGraphViewName = "FittingRangesGraphSmall";
				vm.BatteryIndicatorViewName = "BatteryIndicator";
				vm.GraphSizeType = "Acoustics";
			}, null);
		}
	}
}
