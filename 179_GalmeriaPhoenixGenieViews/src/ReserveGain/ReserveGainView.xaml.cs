using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ReserveGain;

/// <summary>
/// Interaction logic for ReserveGainView.xaml
/// </summary>
public partial class ReserveGainView : PhoenixViewBase
{
    public ReserveGainView()
    {
        // InitializeComponent creates the title and value text blocks from markup; both start
        // empty until something assigns their text.
        this.InitializeComponent();
    }
}
