/*
 * Picks ErrorStyle for a TimeSpan with less than one whole hour, counting days as 24 hours each.
 * Otherwise it picks NormalStyle, including for any value that is not a TimeSpan.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

[AcceptEmptyServiceProvider]
public sealed class BatteryTimeToStyleConverter : IValueConverter, IMarkupExtension
{
	public Style? NormalStyle { get; set; }
	public Style? ErrorStyle { get; set; }
	
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
	{
		if (value is TimeSpan { Hours: var hours } time)
		{
			var days = time.Days;
			var minutes =  time.Minutes;
			var totalHours = hours + (days * 24);

			// For example, 0 h 45 min returns ErrorStyle, while 1 day 0 h gives totalHours 24 and
			// returns NormalStyle. A negative span such as -20 min has minutes below zero, so it
			// also gets NormalStyle.
			if (totalHours == 0 && minutes >= 0)
			{
				return ErrorStyle;
			}
		}
		
		return NormalStyle;
	}
	
	public object ConvertBack(
		object? value,
		Type targetTypes,
		object? parameter,
		CultureInfo culture
	) => throw new NotSupportedException("One way converter");

	public object? ProvideValue(IServiceProvider serviceProvider)
	{
		return this;
	}
}
