/*
 * Gives the wearing-time page a parameterless constructor that builds the page from its XAML
 * markup.
 */
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.TimePeriodPicker;
using Syrora.OneApp.Module.HearingFitness.UI.WearingTime.Notice;
using Microsoft.Maui.Layouts;
using noticeCore = Syrora.OneApp.Module.HearingFitness.Core.WearingTime.Notice;
using wearingTimeCore = Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Syrora.OneApp.Lib.UI.Translations;
using Layout = Microsoft.Maui.Controls.Layout;
using Syrora.OneApp.Lib.UI;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime;

public partial class WearingTimeView : OneAppContentPage
{
    public WearingTimeView()
    {
        // Creates the XAML-declared controls and assigns their named fields; until this runs those
        // fields are null, so any setup code added here must come after it.
        InitializeComponent();
    }
}
