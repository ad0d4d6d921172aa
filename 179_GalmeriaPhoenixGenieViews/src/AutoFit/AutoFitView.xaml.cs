using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFit;

/// <summary>
///     Wizard dialog for Autofit.
/// </summary>
public partial class AutoFitView : PhoenixWizardDialog
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="AutoFitView"/> class
    /// </summary>
    public AutoFitView()
    {
        // Loads the dialog's layout from its XAML markup; named elements are null until this call
        // runs.
        InitializeComponent();
    }
}
