namespace Galmeria.Phoenix.GenieViews.BatteriesSerialNumber;

/// <summary>
/// Interaction logic for BatteriesSerialNumberOldView.xaml
/// </summary>
public partial class BatteriesSerialNumberOldView
{
    /// <summary>
    /// The XAML for this view declares no content, so InitializeComponent only applies the dialog
    /// base settings.
    /// </summary>
    public BatteriesSerialNumberOldView()
    {
        InitializeComponent();
    }
}
