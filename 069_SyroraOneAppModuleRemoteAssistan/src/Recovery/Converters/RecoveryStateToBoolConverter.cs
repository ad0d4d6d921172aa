/*
 * Turns a GeneralRecoveryState into a bool for one-way bindings. It collapses the state with
 * ToRecoveryCombinedResult and compares the result to TrueState. As a markup extension it returns
 * itself, so XAML can declare it inline with TrueState set.
 */
using System.Globalization;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Models;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Recovery.Converters
{
    public sealed class RecoveryStateToBoolConverter : IValueConverter, IMarkupExtension
    {
        public RecoveryCombinedState TrueState { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not a GeneralRecoveryState gives false instead of
            // throwing.
            return value is GeneralRecoveryState state && state.ToRecoveryCombinedResult().Equals(TrueState);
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
