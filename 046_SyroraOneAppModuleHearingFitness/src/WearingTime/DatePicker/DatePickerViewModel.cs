/*
 * Date picker view model fed by navigation: HandleInputParameter stores the DatePickerParameter
 * and copies its dates into bindable properties, and both commands then call back through that
 * stored parameter.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;

/// <summary>
/// The date picker sheet: selecting hands the picked date to the caller, then closes the sheet.
/// </summary>
public class DatePickerViewModel : OneAppViewModel, INavigationAware<DatePickerParameter>
{
    private DatePickerParameter _parameter;

    public DatePickerViewModel()
    {
        SelectCommand = ReactiveCommand.CreateFromTask(SelectAsync);
        // Until a parameter arrives, back completes at once and nothing navigates.
        GoBackCommand = ReactiveCommand.CreateFromTask(() => _parameter?.GoBackAsync() ?? Task.CompletedTask);
    }

    [Reactive]
    public DateOnly Date { get; set; }

    [Reactive]
    public DateOnly MaxDate { get; set; }

    public ICommand SelectCommand { get; }

    public ICommand GoBackCommand { get; }

    public void HandleInputParameter(DatePickerParameter param)
    {
        _parameter = param;
        Date = param.SelectedDate;
        MaxDate = param.MaxDate;
    }

    private async Task SelectAsync()
    {
        // The caller gets the date before the sheet is closed; with no parameter, selecting does
        // nothing.
        _parameter?.DateSelected(this, Date);
        if (_parameter != null) await _parameter.GoBackAsync();
    }
}
