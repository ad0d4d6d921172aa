using Syrora.OneApp.Lib.UI.Behaviors;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
// using Resource = Syrora.OneApp.Lib.UI.VisualLayer.Resource; (no such type; the alias is not used)

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class UpdateInProgressPage : OneAppContentPage
{

    /// <summary>
    /// The view model is handed to the base page, which is expected to own it as the binding
    /// context for the XAML bindings.
    /// </summary>
    public UpdateInProgressPage(UpdateInProgressViewModel inProgressViewModel) : base(inProgressViewModel)
    {
        // Builds the XAML tree, including the keep-screen-on behavior and the per-ear progress
        // bars.
        InitializeComponent();
    }
}
