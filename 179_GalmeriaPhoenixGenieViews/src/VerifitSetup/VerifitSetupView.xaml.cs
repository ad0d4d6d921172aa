using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitSetup;

/// <summary>
///     Interaction logic for VerifitSetupView.xaml.
/// </summary>
public partial class VerifitSetupView : TabPanelViewBase
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="VerifitSetupView" /> class.
    /// </summary>
    public VerifitSetupView()
    {
        // The markup holds only an empty Grid, so this page shows nothing until content is placed
        // in it.
        InitializeComponent();
    }
}
