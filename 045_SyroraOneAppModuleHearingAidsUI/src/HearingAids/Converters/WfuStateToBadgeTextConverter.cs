/*
 * Supplies badge text for a firmware-update indicator from a bound WfuState, and acts as its own
 * markup extension so XAML can use it inline.
 */
using System;

using Syrora.OneApp.Module.Contracts.Wfu;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

[AcceptEmptyServiceProvider]
public sealed class WfuStateToBadgeTextConverter : IValueConverter, IMarkupExtension
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		// Both Available and AvailableReady count as an available update.
		bool hasUpdateAvailable = value is WfuState updateState
			&& (updateState == WfuState.Available || updateState == WfuState.AvailableReady);

		// The badge shows the fixed count "1" rather than a real number of updates. Any other
		// state, a null value or a non-WfuState value gives an empty string.
		return hasUpdateAvailable ? "1" : string.Empty;
	}
	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotSupportedException("One way converter");
	}

	public object ProvideValue(IServiceProvider serviceProvider)
	{
		return this;
	}
}
