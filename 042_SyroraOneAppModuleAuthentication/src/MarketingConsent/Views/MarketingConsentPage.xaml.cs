/*
 * Page of the marketing consent flow; its view model comes in the constructor and goes to the base
 * page before the XAML loads.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Authentication.Core.Flows.MarketingConsent.ViewModels;

namespace Syrora.OneApp.Module.Authentication.UI.Flows.MarketingConsent.Views;

public partial class MarketingConsentPage : OneAppContentPage
{
    public MarketingConsentPage(MarketingConsentViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
