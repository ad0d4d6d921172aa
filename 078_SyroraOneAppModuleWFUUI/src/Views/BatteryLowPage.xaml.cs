/*
 * Pairs a XAML-defined page with the view model supplied to its constructor.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class BatteryLowPage : OneAppContentPage
{
    /// <summary>
    /// The base constructor gets the view model before InitializeComponent loads the XAML.
    /// </summary>
    public BatteryLowPage(BatteryLowViewModel viewModel) : base(viewModel) => InitializeComponent();
}
