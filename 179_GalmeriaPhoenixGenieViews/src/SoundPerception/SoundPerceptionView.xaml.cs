using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.SoundPerception;

/// <summary>
/// Interaction logic for SoundPerceptionView.xaml
/// </summary>
public partial class SoundPerceptionView : TabPanelViewBase
{
    public SoundPerceptionView()
    {
        // InitializeComponent loads the markup; this panel's markup declares no content, so the
        // panel shows only what the base class provides.
        this.InitializeComponent();
    }
}
