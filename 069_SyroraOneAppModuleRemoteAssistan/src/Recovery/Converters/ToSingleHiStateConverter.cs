/*
 * Maps the recovery state of one hearing aid to the state of the process indicator control. Unlike
 * the other converters, it works on a single HiRecoveryState rather than on the combined left and
 * right result. It returns itself as a markup extension.
 */
using System.Globalization;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Converters;

public class ToSingleHiStateConverter : IValueConverter, IMarkupExtension
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Fail maps to the differently named Failed. A value that is not a HiRecoveryState,
        // including null, gives None, and so does None or any unlisted HiRecoveryState value.
        return value is HiRecoveryState state
            ? state switch
            {
                HiRecoveryState.InProgress => HearingAidProcessIndicatorState.InProgress,
                HiRecoveryState.Success => HearingAidProcessIndicatorState.Success,
                HiRecoveryState.Fail => HearingAidProcessIndicatorState.Failed,
                _ => HearingAidProcessIndicatorState.None
            }
            : HearingAidProcessIndicatorState.None;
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
