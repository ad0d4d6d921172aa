/*
 * Wearing-time page built on the app's content-page base; its constructor does no setup of its
 * own.
 */
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime;

public partial class WearingTimeView : OneAppContentPage
{
    public WearingTimeView()
    {
    }
}
