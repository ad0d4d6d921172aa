/*
 * Code-behind for a PhoenixTool-based XAML view that does nothing beyond loading its markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ExternalMeasurement.AutoFit.ProbeGuide;

/// <summary>
/// Interaction logic for AutoFitProbeGuideView.xaml
/// </summary>
public partial class AutoFitProbeGuideView : PhoenixTool
{
    public AutoFitProbeGuideView()
    {
        this.InitializeComponent();
    }
}
