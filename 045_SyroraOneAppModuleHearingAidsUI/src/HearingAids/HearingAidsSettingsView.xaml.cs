/*
 * Code-behind for the hearing aids settings page, which passes its view model to the
 * OneAppContentPage base constructor and then loads the page's XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
using Microsoft.Maui.Controls.Xaml;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public partial class HearingAidsSettingsView: OneAppContentPage
{
    public HearingAidsSettingsView(HearingAidsSettingsViewModel hearingAidsSettingsViewModel):base(hearingAidsSettingsViewModel)
    {
        // InitializeComponent builds the controls declared in the matching XAML.
        InitializeComponent();
    }
}
