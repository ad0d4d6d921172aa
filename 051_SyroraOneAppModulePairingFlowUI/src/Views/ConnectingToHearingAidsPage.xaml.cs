/*
 * Code-behind for a XAML page that hands its ConnectingToHearingAidsViewModel to the
 * OneAppContentPage base, then loads its markup.
 */
using System.Diagnostics.CodeAnalysis;
using AutomationId = Syrora.OneApp.Lib.UI.Automation;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

[SuppressMessage("Maintainability", "CA1515:Consider making public types internal", Justification = "We don’t want to make the XAML XML Namespace declaration public.")]
public partial class ConnectingToHearingAidsPage : OneAppContentPage
{
    public ConnectingToHearingAidsPage(ConnectingToHearingAidsViewModel viewModel)
        : base(viewModel)
    {
        // Runs after the base constructor has received the view model, and builds the controls
        // declared in the matching XAML.
        InitializeComponent();
    }
}
