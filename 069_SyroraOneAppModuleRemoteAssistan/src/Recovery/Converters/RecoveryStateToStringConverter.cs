/*
 * Picks one of three texts set from XAML for a GeneralRecoveryState. It first collapses the left
 * and right states into a RecoveryCombinedState, then selects the matching text. ProvideValue
 * returns the instance itself, so it can be declared inline.
 */
using System.Globalization;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Models;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Converters
{
    public class RecoveryStateToStringConverter : IValueConverter, IMarkupExtension
    {
        public string InProgressText { get; set; }
        public string OnSuccessText { get; set; }
        public string OnFailureText { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value of another type shows an empty string.
            if (value is not GeneralRecoveryState state) return string.Empty;

            // For example, left Success and right Fail combine to Fail, which gives OnFailureText.
            // An unset text property yields null, not an empty string.
            return state.ToRecoveryCombinedResult() switch
            {
                RecoveryCombinedState.InProgress => InProgressText,
                RecoveryCombinedState.Success => OnSuccessText,
                RecoveryCombinedState.Fail => OnFailureText,
                _ => string.Empty
            };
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
}
