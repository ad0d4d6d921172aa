/*
 * Formats a TimeSpan of remaining battery time as text for a MAUI binding, joining a whole-hours
 * part and a minutes part that each carry the settable suffixes HourText and MinuteText. Any
 * non-TimeSpan input yields a single space. The class is also its own XAML markup extension, so
 * ProvideValue hands back this instance.
 */
using System;
using System.Globalization;
using System.Text;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

[AcceptEmptyServiceProvider]
public sealed class BatteryTimeConverter : IValueConverter, IMarkupExtension
{
	private const string InvisibleButNotEmpty = " ";
	
	public string? HourText { get; set; }
	public string? MinuteText { get; set; }
	
	public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
	{
		if (value is not TimeSpan { Hours: var hours } time)
		{
			return InvisibleButNotEmpty;
		}
		
		// Days are folded into the hours count and seconds are dropped. With HourText "h" and
		// MinuteText "m", 1 day 2 h 5 min gives 26 and "26h 5m", 3 h 0 min gives "3h", and 0 h 0
		// min gives "0m".
		var days = time.Days;
		var totalHours = hours + (days * 24);
		var totalMinutes = time.Minutes;
		
		return new StringBuilder()
			.AppendIf($"{totalHours}{HourText}", totalHours != 0)
			.AppendIf(InvisibleButNotEmpty, totalHours > 0 && totalMinutes != 0)
			.AppendIf($"{totalMinutes}{MinuteText}", totalHours == 0 || totalMinutes != 0)
			.ToString();
	}
	
	public object ConvertBack(
		object? value,
		Type targetType,
		object parameter,
		CultureInfo culture
	) => throw new NotSupportedException("One way converter");

	public object ProvideValue(IServiceProvider serviceProvider) => this;
}
