/*
 * Registers the print functions configuration dialog and picks its view with a feature toggle.
 * Both branches use the same view name, region and view model, so code that opens
 * "PrintFunctionsConfigurationView" gets the consolidated view when PrintoutUiConsolidation is
 * enabled and the old view otherwise.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Core;
// using Galmeria.Phoenix.CommonUI.Support.Transfer;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.GenieViews;
using Galmeria.Phoenix.CommonUI.Reports;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration
{
  [Export(typeof(IPhoenixModule), IsSingleton = true)]
  public class PrintFunctionsConfigurationModule : Module
  {
    [ImportingConstructor]
    public PrintFunctionsConfigurationModule(IModuleSupport moduleSupport) : base(moduleSupport) { }

    public override void Initialize()
    {
      // The toggle is checked once, during Initialize, to decide which view type the factory is
      // registered with.
      if (IsFeatureEnabled(FeatureName.PrintoutUiConsolidation))
      {
        RegisterViewFactory<PrintFunctionsConfigurationView, PrintFunctionsConfigurationViewModel>("PrintFunctionsConfigurationView", "ModalDialogRegion");
      }
      else
      {
        RegisterViewFactory<PrintFunctionsConfigurationOldView, PrintFunctionsConfigurationViewModel>("PrintFunctionsConfigurationView", "ModalDialogRegion");
      }
    }
  }
}
