/*
 * Registers five named variants of the same client report view and view model, all in the report
 * region. Each variant sets flags on the view model through a lambda, so the variants differ only
 * in which sections they hide. Derived modules supply five abstract switches that the variants
 * copy onto the view model.
 */
using Galmeria.Phoenix.CommonUI;
namespace Galmeria.Phoenix.GenieViews.ClientReport;
public abstract class ClientReportModule(IModuleSupport moduleSupport)
	: Module(moduleSupport)
{
	public override void Initialize()
	{
		// The simple variant turns off numbers, graphs and basic program info, and takes the other
		// five flags from the derived module.
		RegisterViewFactory<
			ClientReportView,
			ClientReportViewModel
		>(
			"ClientReportSimpleView",
			"ReportRegion",
			vm =>
			{
				vm.ShowNumbers = false;
				vm.ShowGraphs = false;
				vm.ShowBasicProgramInfo = false;
				vm.ShowPersonalizationData = ShowPersonalizationData;
				vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
				vm.ShowFittingLevel = ShowFittingLevel;
				vm.ShowRealEarData = ShowRealEarData;
				vm.ShowMpoAsRelative = ShowMpoAsRelative;
			}
		);
		// Turns off only numbers, so graphs and basic program info keep whatever value the view
		// model already holds.
		RegisterViewFactory<
			ClientReportView,
			ClientReportViewModel
		>(
			"ClientReportGraphsView",
			"ReportRegion",
			vm =>
			{
				vm.ShowNumbers = false;
				vm.ShowPersonalizationData = ShowPersonalizationData;
				vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
				vm.ShowFittingLevel = ShowFittingLevel;
				vm.ShowRealEarData = ShowRealEarData;
				vm.ShowMpoAsRelative = ShowMpoAsRelative;
			}
		);
		// Mirror of the graphs variant: only graphs are forced off.
		RegisterViewFactory<
			ClientReportView,
			ClientReportViewModel
		>(
			"ClientReportNumbersView",
			"ReportRegion",
			vm =>
			{
				vm.ShowGraphs = false;
				vm.ShowPersonalizationData = ShowPersonalizationData;
				vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
				vm.ShowFittingLevel = ShowFittingLevel;
				vm.ShowRealEarData = ShowRealEarData;
				vm.ShowMpoAsRelative = ShowMpoAsRelative;
			}
		);
		// Forces no section off; it only copies the five derived switches.
		RegisterViewFactory<
			ClientReportView,
			ClientReportViewModel
		>(
			"ClientReportFullView",
			"ReportRegion",
			vm =>
			{
				vm.ShowPersonalizationData = ShowPersonalizationData;
				vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
				vm.ShowFittingLevel = ShowFittingLevel;
				vm.ShowRealEarData = ShowRealEarData;
				vm.ShowMpoAsRelative = ShowMpoAsRelative;
			}
		);
		// Keeps only the adaptation manager step and fitting level switches from the derived
		// module. It forces the other sections off and marks the report as a transfer settings
		// report.
		RegisterViewFactory<
			ClientReportView,
			ClientReportViewModel
		>(
			"ClientReportTransferSettingsView",
			"ReportRegion",
			vm =>
			{
				vm.ShowPersonalizationData = false;
				vm.ShowAdaptationManagerStep = ShowAdaptationManagerStep;
				vm.ShowGraphs = false;
				vm.ShowNumbers = false;
				vm.ShowFittingLevel = ShowFittingLevel;
				vm.ShowRealEarData = false;
				vm.ShowMpoAsRelative = false;
				vm.IsTransferSettingsReport = true;
			}
		);
	}

	/// <summary>
	/// The lambdas read these switches when a factory runs them, not when Initialize registers
	/// them.
	/// </summary>
	protected abstract bool ShowPersonalizationData { get; }
    protected abstract bool ShowAdaptationManagerStep { get; }
    protected abstract bool ShowFittingLevel { get; }
    protected abstract bool ShowRealEarData { get; }
    protected abstract bool ShowMpoAsRelative { get; }

}
