/*
 * Registers the REM AutoFit launch screen in the main region, using a feature toggle to pick which
 * view class is paired with the shared view model.
 */
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurement;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.RemAutoFit
{
	[Export(typeof(IPhoenixModule), IsSingleton = true)]
	public class AutoFitLaunchModule : Module
	{
		[ImportingConstructor]
		public AutoFitLaunchModule(IModuleSupport moduleSupport)
			: base(moduleSupport) { }

		public override void Initialize()
		{
			// Both branches register under one view name, so callers are unaffected by the toggle,
			// which is read only when Initialize runs.
			if (IsFeatureEnabled(FeatureName.NewLinkProtocolStructure))
			{
				RegisterViewFactory<AutoFitLaunchView, AutoFitLaunchViewModel>("AutoFitLaunchView", "MainRegion");
			}
			else
			{
				RegisterViewFactory<AutoFitLaunchOldView, AutoFitLaunchViewModel>("AutoFitLaunchView", "MainRegion");
			}
		}
	}
}
