namespace Syrora.OneApp.Module.HearingFitness.Core.WearingTime.DatePicker;

/// <summary>
/// The date shown first, the last date that can be picked, what to do with the picked date and how to close.
/// </summary>
public sealed record DatePickerParameter(DateOnly SelectedDate, DateOnly MaxDate, Action<object, DateOnly> DateSelected, Func<Task> GoBackAsync);
