/*
 * Shows a date period as a label between left and right arrow buttons that step it by a day, week,
 * month or year. Changing SelectedDate or RangeType rebuilds the period around the selected date
 * through ChangeTimePeriod with an amount of 0. Arrow taps run ChangePeriodCommand with -1 or +1,
 * which shifts both SelectedDate and Period. Every Period change reformats the label. The right
 * arrow is hidden and disabled when the period ends after today, as given by the injected
 * date-time provider.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Syrora.OneApp.Module.HearingFitness.Core.WearingTime;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime.DateTime.TimePeriodPicker
{
    public partial class TimePeriodPicker
    {
        private static readonly DateRangeType _defaultDateRangeType = DateRangeType.Day;
        /// <summary>
        /// Static, so it is captured once when the type is first used rather than when each picker
        /// is created.
        /// </summary>
        private static readonly System.DateTimeOffset _defaultSelectedDate = System.DateTimeOffset.Now;

        [BindableProperty(typeof(ICommand), BindingMode = BindingMode.TwoWay)] public static readonly BindableProperty ChangePeriodCommandProperty;
        [BindableProperty(typeof(DateRange), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnPeriodPropertyChanged))] public static readonly BindableProperty PeriodProperty;
        [BindableProperty(typeof(DateRangeType), BindingMode = BindingMode.OneWay, DefaultValueField = nameof(_defaultDateRangeType), OnPropertyChanged = nameof(OnRangeTypePropertyChanged))] public static readonly BindableProperty RangeTypeProperty;
        [BindableProperty(typeof(ICommand), OnPropertyChanged = nameof(OnTappedCommandChanged))] public static readonly BindableProperty TappedCommandProperty;
        [BindableProperty(typeof(System.DateTimeOffset), BindingMode = BindingMode.OneWay, DefaultValueField = nameof(_defaultSelectedDate), OnPropertyChanged = nameof(OnSelectedDatePropertyChanged))] public static readonly BindableProperty SelectedDateProperty;

        private static void OnSelectedDatePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is TimePeriodPicker timePeriodPicker)
            {
                timePeriodPicker.OnSelectedDateChanged();
            }
        }

        private static void OnTappedCommandChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            if (bindable is TimePeriodPicker timePeriodPicker)
            {
                // A non-null TappedCommand makes the label tappable, and the label is restyled to
                // match.
                timePeriodPicker.LabelTapGesture.Command = timePeriodPicker.TappedCommand;
                timePeriodPicker.ChangeTextStyle(timePeriodPicker.TappedCommand != null);
            }
        }

        private static void OnRangeTypePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is TimePeriodPicker timePeriodPicker)
            {
                timePeriodPicker.OnRangeTypeChanged();
            }
        }

        private static void OnPeriodPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is TimePeriodPicker timePeriodPicker && newvalue is DateRange range)
            {
                timePeriodPicker.Period = range;
                timePeriodPicker.UpdateTimePeriodString();
            }
        }

        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// The parameterless constructor, used by XAML, resolves the provider from the app's
        /// services and needs Application.Current to be set.
        /// </summary>
        public TimePeriodPicker() : this(Application.Current!.ResolveService<IDateTimeProvider>())
        {
        }

        public TimePeriodPicker(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
            InitializeComponent();
            // The int argument is the button's CommandParameter. Period must already be set before
            // an arrow is tapped.
            ChangePeriodCommand = new Command<int>(amount =>
            {
                ChangeTimePeriod(amount, Period!);
            });
            // Both arrows share one command and differ only in the step sign they pass.
            LeftArrowButton.Command = RightArrowButton.Command = ChangePeriodCommand;
            LeftArrowButton.CommandParameter = -1;
            RightArrowButton.CommandParameter = 1;
        }

        /// <summary>
        /// A week step moves the date by 7 days; unknown range types keep the date. For example, a
        /// Month range, amount -1 and 15 March give 15 February. Setting a new SelectedDate
        /// re-enters OnSelectedDateChanged, which rebuilds Period from that date. The MoveRange
        /// result assigned next then replaces it. With amount 0 the date does not change, so there
        /// is no re-entry.
        /// </summary>
        private void ChangeTimePeriod(int amount, DateRange currentPeriod)
        {
            // Change selected  date according to "amount"
            SelectedDate = RangeType switch
            {
                DateRangeType.Day => SelectedDate.AddDays(amount),
                DateRangeType.Week => SelectedDate.AddDays(amount * 7),
                DateRangeType.Month => SelectedDate.AddMonths(amount),
                DateRangeType.Year => SelectedDate.AddYears(amount),
                _ => SelectedDate,
            };

            // Calculate period according to previous period
            Period = currentPeriod.MoveRange(amount);

            // Only calendar dates are compared, so any time of day is ignored. Opacity 0 hides the
            // arrow but keeps its space in the layout.
            bool isRightArrowVisible = Period.Range.To.Date <= _dateTimeProvider.GetCurrent().Date;
            RightArrowButton.Opacity = isRightArrowVisible ? 1 : 0;
            RightArrowButton.IsEnabled = isRightArrowVisible;
        }

        private void UpdateTimePeriodString()
        {
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            var dateTimeFormatInfo = currentCulture.DateTimeFormat;

            // The week text ends at To minus one day, which treats To as an exclusive end. For
            // example, From 3 March and To 10 March show 3 March through 9 March in short-date
            // form.
            string toSet = RangeType switch
            {
                DateRangeType.Day => Period!.Range.From.ToString(dateTimeFormatInfo.ShortDatePattern, currentCulture),
                DateRangeType.Week => Period!.Range.From.ToString(dateTimeFormatInfo.ShortDatePattern, currentCulture) + " - " + Period!.Range.To.AddDays(-1).ToString(dateTimeFormatInfo.ShortDatePattern, currentCulture),
                DateRangeType.Month => Period!.Range.From.ToString("MMMM", currentCulture),
                DateRangeType.Year => Period!.Range.From.ToString("yyyy", currentCulture),
                _ => string.Empty,
            };

            // A month label shows only the month name, so the year is added when the selected year
            // is not the current one. That check uses the system clock, not the injected provider.
            if (RangeType == DateRangeType.Month && SelectedDate.Year != System.DateTimeOffset.Now.Year)
            {
                toSet += $" {SelectedDate.Year}";
            }
            TimePeriodLabel.Text = toSet;
        }

        private void ChangeTextStyle(bool isTextInteractive)
        {
            var resourceKey = isTextInteractive ? "Text_Hyperlink_Strong" : "Text_Bold_Body";
            TimePeriodLabel.Style = Application.Current?.GetResource<Microsoft.Maui.Controls.Style>(resourceKey);
        }

        /// <summary>
        /// The new period is anchored at the selected date with the current range type.
        /// </summary>
        private void OnSelectedDateChanged()
        {
            ChangeTimePeriod(0, new DateRange(RangeType, SelectedDate));
        }

        private void OnRangeTypeChanged()
        {
            ChangeTimePeriod(0, new DateRange(RangeType, SelectedDate));
        }
    }
}
