using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitSetup;

/// <summary>
///     Interaction logic for VerifitSetupOldView.xaml.
/// </summary>
public partial class VerifitSetupOldView : TabPanelViewBase
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="VerifitSetupOldView" /> class.
    /// </summary>
    public VerifitSetupOldView()
    {
        // The markup holds only an empty Grid, so this page shows nothing until content is placed
        // in it.
        InitializeComponent();
    }
}
