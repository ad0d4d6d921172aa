namespace Galmeria.Phoenix.GenieViews.AudioClipAccessories;

/// <summary>
/// Interaction logic for AudioClipAccessoriesView.xaml
/// </summary>
public partial class AudioClipAccessoriesView
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="AudioClipAccessoriesView"/> class.
    /// </summary>
    public AudioClipAccessoriesView() : base()
    {
        // Loads the XAML layout. The base type TabPanelViewBase comes from that file's root
        // element, whose x:Class must match this class.
        this.InitializeComponent();
    }

    #endregion
}
