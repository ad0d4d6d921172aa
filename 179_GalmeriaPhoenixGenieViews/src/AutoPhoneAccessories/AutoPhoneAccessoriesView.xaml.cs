namespace Galmeria.Phoenix.GenieViews.AutoPhoneAccessories;

/// <summary>
/// Interaction logic for AutoPhoneAccessoriesView.xaml
/// </summary>
public partial class AutoPhoneAccessoriesView
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoPhoneAccessoriesView"/> class.
    /// </summary>
    public AutoPhoneAccessoriesView()
        : base()
    {
        // Loads the XAML layout. The base type TabPanelViewBase comes from that file's root
        // element, whose x:Class must match this class.
        this.InitializeComponent();
    }

    #endregion
}
