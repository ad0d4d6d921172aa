/*
 * Maps a bound location request source to one of two settable texts, one way only; ProvideValue
 * returns this same instance, so XAML can create and configure it inline.
 */
using System.Globalization;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.UI.Location;

public class IsOnFindMyHearingAidsToTextIosConverter : IValueConverter, IMarkupExtension
{
    public string PairingFlowText { get; set; }

    public string FindMyHearingAidText { get; set; }
    
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null, values of any other type and every source other than Pairing fall through to
        // FindMyHearingAidText.
        return value is LocationRequestSource source && source == LocationRequestSource.Pairing
            ? PairingFlowText
            : FindMyHearingAidText;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException("One way converter");
    }

    public object ProvideValue(IServiceProvider serviceProvider) 
    {
        return this;
    }
}
