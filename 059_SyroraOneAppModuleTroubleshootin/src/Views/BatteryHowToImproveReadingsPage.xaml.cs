/*
 * Page code-behind whose constructor hands its view model to the base page, then builds the
 * XAML-defined layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class BatteryHowToImproveReadingsPage : OneAppContentPage
{
    /// <summary>
    /// The base constructor receives the view model before InitializeComponent runs in the body.
    /// </summary>
    public BatteryHowToImproveReadingsPage(BatteryHowToImproveReadingsViewModel viewModel) : base(viewModel) =>
        InitializeComponent();
}
