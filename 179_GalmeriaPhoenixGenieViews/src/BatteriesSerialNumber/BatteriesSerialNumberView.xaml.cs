namespace Galmeria.Phoenix.GenieViews.BatteriesSerialNumber;

/// <summary>
/// Interaction logic for BatteriesSerialNumberView.xaml
/// </summary>
public partial class BatteriesSerialNumberView
{
    /// <summary>
    /// InitializeComponent creates the RightSN and LeftSN text boxes, so neither field exists
    /// before this call.
    /// </summary>
    public BatteriesSerialNumberView()
    {
        InitializeComponent();
    }
}
