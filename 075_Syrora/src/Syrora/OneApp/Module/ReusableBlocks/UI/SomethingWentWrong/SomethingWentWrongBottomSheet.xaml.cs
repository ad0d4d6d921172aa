using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.ReusableBlocks.Core.SomethingWentWrong;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.SomethingWentWrong
{
    /// <summary>
    /// The something-went-wrong bottom sheet: title, caption and an OK button that runs the view
    /// model's GoBackCommand (closes the popup and completes the pending handler).
    /// </summary>
    public partial class SomethingWentWrongBottomSheet : OneAppBottomSheetPopup
    {
        public SomethingWentWrongBottomSheet(SomethingWentWrongViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }
    }
}
