/*
 * Builds a page that passes its view model to the base page and then loads its XAML layout; the
 * warning suppression covers the deep inheritance chain.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

[SuppressMessage(
    category: "Major Code Smell",
    checkId: "S110: Inheritance tree of classes should not be too deep",
    Justification = "Framework Constraint")]
public partial class BatteryHowToHandleNewPage : OneAppContentPage
{
    /// <summary>
    /// The base constructor receives the view model before InitializeComponent runs.
    /// </summary>
    public BatteryHowToHandleNewPage(BatteryHowToHandleNewViewModel viewModel) : base(viewModel) =>
        this.InitializeComponent();
}
