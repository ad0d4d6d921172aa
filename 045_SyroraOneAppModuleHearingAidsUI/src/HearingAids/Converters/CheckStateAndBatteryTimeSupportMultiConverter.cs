/*
 * Multi-binding test that yields true only when the bound hearing-aid state matches ExpectedState
 * and the bound battery-time-support flag matches ExpectedBatterySupport. It implements the
 * generic markup extension, and the non-generic ProvideValue forwards to it, so XAML gets this
 * instance either way.
 */
using System;
using System.Globalization;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

[AcceptEmptyServiceProvider]
public sealed class CheckStateAndBatteryTimeSupportMultiConverter: IMultiValueConverter, IMarkupExtension<CheckStateAndBatteryTimeSupportMultiConverter>
{
    public HiState ExpectedState { get; set; }
    public bool ExpectedBatterySupport { get; set; }
    
    public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
	    // The order is fixed: values[0] must be a HiState and values[1] a bool. Any other count, a
	    // null entry or a wrong type returns false instead of throwing.
	    if (values is not {Length: 2 }) return false;

	    if (values[0] is not HiState hiState) return false;
	    if (values[1] is not bool batterySupport) return false;
	    
	    return hiState == ExpectedState && batterySupport == ExpectedBatterySupport;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
	    throw new NotSupportedException();
    
    public CheckStateAndBatteryTimeSupportMultiConverter ProvideValue(IServiceProvider serviceProvider) => this;
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
