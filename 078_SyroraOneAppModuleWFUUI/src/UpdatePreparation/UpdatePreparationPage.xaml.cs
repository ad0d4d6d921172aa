/*
 * Code-behind for a page that receives its view model through its constructor.
 */
using Syrora.OneApp.Module.WFU.Core.UpdatePreparation;

namespace Syrora.OneApp.Module.WFU.UI.UpdatePreparation;

public partial class UpdatePreparationPage
{
    /// <summary>
    /// The base constructor receives the view model before InitializeComponent loads the markup.
    /// </summary>
    public UpdatePreparationPage(UpdatePreparationViewModel viewModel) : base(viewModel) => InitializeComponent();
}
