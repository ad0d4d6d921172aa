using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement;

/// <summary>
/// Interaction logic for VerifitAssistedProbeTubePlacementView.xaml.
/// </summary>
public partial class VerifitAssistedProbeTubePlacementView : PhoenixDialogBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VerifitAssistedProbeTubePlacementView"/> class.
    /// </summary>
    public VerifitAssistedProbeTubePlacementView()
    {
        // Loads the layout from this view's own markup, not the earlier version's, so both dialogs
        // can exist side by side.
        InitializeComponent();
    }
}
