/*
 * Two-way bridge between a Percentage and a 0..1 double, for example to drive a progress control.
 */
using System;
using System.Globalization;

using Syrora.OneApp.Lib.InternalFramework;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

[AcceptEmptyServiceProvider]
public sealed class PercentageToDoubleConverter : IValueConverter, IMarkupExtension
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is Percentage p)
		{
			// Percentage.Value 45 becomes 0.45. Anything that is not a Percentage shows as 0.0.
			return p.Value / 100d;
		}
		return 0.0;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is Double d)
		{
			// The int cast truncates toward zero, so 0.456 becomes 45, not 46. A non-double value
			// writes back a zero Percentage.
			return Percentage.Create((int)(d * 100));
		}
		return Percentage.Create(0);
	}

	public object ProvideValue(IServiceProvider serviceProvider)
	{
		return this;
	}
}
