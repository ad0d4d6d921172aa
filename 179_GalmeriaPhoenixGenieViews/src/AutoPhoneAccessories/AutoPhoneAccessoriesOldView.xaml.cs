namespace Galmeria.Phoenix.GenieViews.AutoPhoneAccessories;

/// <summary>
/// Interaction logic for AutoPhoneAccessoriesOldView.xaml
/// </summary>
public partial class AutoPhoneAccessoriesOldView
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoPhoneAccessoriesOldView"/> class.
    /// </summary>
    public AutoPhoneAccessoriesOldView()
        : base()
    {
        // Loads the XAML layout. This partial class declares no base type; TabPanelViewBase comes
        // from the XAML root, whose x:Class must match.
        this.InitializeComponent();
    }

    #endregion
}
