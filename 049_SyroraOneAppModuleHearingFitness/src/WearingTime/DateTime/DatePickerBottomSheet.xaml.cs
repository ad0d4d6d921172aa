/*
 * Bottom sheet popup that loads its XAML layout and works with the date picker view model it is
 * given.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime;

public partial class DatePickerBottomSheet : OneAppBottomSheetPopup
{
	public DatePickerBottomSheet(DatePickerViewModel viewModel) : base(viewModel)
	{
		InitializeComponent();

		// The same view model instance was already passed to the base constructor.
		ViewModel = viewModel;
	}
}
