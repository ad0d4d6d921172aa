using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Globalization;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.Converters;

/// <summary>
/// Convert a value containing a source to the body text shown when joining it failed, using the encrypted text for encrypted sources
/// </summary>
[AcceptEmptyServiceProvider]
public sealed class FailedToJoinBodyConverter : IValueConverter, IMarkupExtension
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A link-opened source gets the plain body even when encrypted, so this check must stay
        // ahead of the Encrypted test.
        if (value is UriAuracastSource)
        {
            return Strings.RemoteControl_AuracastCouldntJoin_Body;
        }

        // Anything that is not an encrypted source, including null or other types, falls through
        // to the plain body.
        if (value is AuracastSource { Encrypted: true })
            return Strings.RemoteControl_AuracastCouldntJoinEncrypted_Body;
        return Strings.RemoteControl_AuracastCouldntJoin_Body;
    }

    public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    /// <summary>
    /// Returning itself lets the converter be used directly as a XAML markup extension.
    /// </summary>
    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
