using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement;

/// <summary>
/// Previous version of the Verifit assisted probe tube placement view.
/// </summary>
public partial class VerifitAssistedProbeTubePlacementOldView : PhoenixDialogBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VerifitAssistedProbeTubePlacementOldView"/> class.
    /// </summary>
    public VerifitAssistedProbeTubePlacementOldView()
    {
        // Builds the element tree from the markup compiled with this class; named elements from
        // the markup stay null until this call has run, so any setup that touches them must come
        // after it.
        InitializeComponent();
    }
}
