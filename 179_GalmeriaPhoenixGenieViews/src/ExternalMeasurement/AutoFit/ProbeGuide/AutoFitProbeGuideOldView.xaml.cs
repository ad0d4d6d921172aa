/*
 * Code-behind for a XAML view based on PhoenixTool; its constructor only loads the declared
 * markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ExternalMeasurement.AutoFit.ProbeGuide;

/// <summary>
/// Interaction logic for AutoFitProbeGuideOldView.xaml
/// </summary>
public partial class AutoFitProbeGuideOldView : PhoenixTool
{
    public AutoFitProbeGuideOldView()
    {
        this.InitializeComponent();
    }
}
