/*
 * Registers the quick-tools overlay and its three sub-views under fixed names, and registers three
 * commands that defer navigation to quick tools. A feature toggle picks one of two sets of view
 * classes, while the view models stay the same. Two commands set or clear a shared decision flag.
 * The third command reads that flag and only then runs "To_QuickTools", so a decide command has to
 * run before it for navigation to happen.
 */
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.QuickTools;

[Export(typeof(IPhoenixModule), IsSingleton=true)]
public class QuickToolsModule : Module
{
	public const string QuickToolsViewName = "QuickToolsView";

	public const string QuickToolsBatteriesViewName = "QuickToolsBatteriesView";

	public const string QuickToolsAccessoriesViewName = "QuickToolsAccessoriesView";

	public const string QuickToolsUpdaterViewName = "QuickToolsUpdaterView";

	/// <summary>
	/// Set by DecideToEnterQuickTools and cleared only by DecideNotToEnterQuickTools; navigating
	/// does not reset it, so a true value carries over to later go commands.
	/// </summary>
	private bool isDecidedToEnterQuickTools = false;

	[ImportingConstructor]
	public QuickToolsModule(IModuleSupport moduleSupport)
		: base(moduleSupport)
	{
	}

	public override void Initialize()
	{
		// Both branches register the same four names and regions with the same view models, so
		// only the view classes change with the toggle.
		if (IsFeatureEnabled(FeatureName.FullTouchUpUpdate))
		{
			RegisterViewFactory<QuickToolsView, QuickToolsViewModel>("QuickToolsView", "OverlayRegion", null);
			RegisterViewFactory<Batteries.QuickToolsBatteriesView, Batteries.QuickToolsBatteriesViewModel>("QuickToolsBatteriesView", "MainRegion", null);
			RegisterViewFactory<Accessories.QuickToolsAccessoriesView, Accessories.QuickToolsAccessoriesViewModel>("QuickToolsAccessoriesView", "MainRegion", null);
			RegisterViewFactory<Updater.QuickToolsUpdaterView, Updater.QuickToolsUpdaterViewModel>("QuickToolsUpdaterView", "MainRegion", null);
		}
		else
		{
			RegisterViewFactory<QuickToolsOldView, QuickToolsViewModel>("QuickToolsView", "OverlayRegion", null);
			RegisterViewFactory<Batteries.QuickToolsBatteriesOldView, Batteries.QuickToolsBatteriesViewModel>("QuickToolsBatteriesView", "MainRegion", null);
			RegisterViewFactory<Accessories.QuickToolsAccessoriesOldView, Accessories.QuickToolsAccessoriesViewModel>("QuickToolsAccessoriesView", "MainRegion", null);
			RegisterViewFactory<Updater.QuickToolsUpdaterOldView, Updater.QuickToolsUpdaterViewModel>("QuickToolsUpdaterView", "MainRegion", null);
		}
		RegisterCommand(new PhoenixCommand(delegate
		{
			isDecidedToEnterQuickTools = true;
		}, (object o) => true)
		{
			Id = "DecideToEnterQuickTools"
		});
		RegisterCommand(new PhoenixCommand(delegate
		{
			isDecidedToEnterQuickTools = false;
		}, (object o) => true)
		{
			Id = "DecideNotToEnterQuickTools"
		});
		RegisterCommand(new PhoenixCommand(ExecuteGoToQuickToolsIfDecided, (object o) => true)
		{
			Id = "GoToQuickToolsIfDecided"
		});
	}

	private void ExecuteGoToQuickToolsIfDecided(object o)
	{
		// Registered on every execution, before the flag is checked, whether or not navigation
		// follows.
		RegisterCondition("CanVerifyAcousticsDuringNavigation", (object _) => true);
		if (isDecidedToEnterQuickTools)
		{
			ICommand command = GetCommand("To_QuickTools");
			// A null command is skipped, so nothing happens when that id resolves to none.
			command?.Execute(null);
		}
	}
}
