namespace Galmeria.Phoenix.GenieViews.AudioClipAccessories;

/// <summary>
/// Interaction logic for AudioClipAccessoriesOldView.xaml
/// </summary>
public partial class AudioClipAccessoriesOldView
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="AudioClipAccessoriesOldView"/> class.
    /// </summary>
    public AudioClipAccessoriesOldView() : base()
    {
        // Loads the XAML layout. This partial class declares no base type; TabPanelViewBase comes
        // from the XAML root, whose x:Class must match.
        this.InitializeComponent();
    }

    #endregion
}
