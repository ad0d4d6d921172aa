using System.Globalization;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

namespace Syrora.OneApp.Module.PairingFlow.UI.Converters;

/// <summary>
/// The connecting screen's text for the pairing result: the progress text while none is known
/// (and for an unfinished update, which goes on connecting), then the success/failure texts.
/// </summary>
public sealed class PairingResultToTextConverter : BaseConverterOneWay<PairingResult, string?>
{
    public string? ProgressText { get; set; }
    public string? SuccessText { get; set; }
    public string? FailedText { get; set; }
    public string? LeftSuccessText { get; set; }
    public string? RightSuccessText { get; set; }
    public string? OnlyLeftSuccessText { get; set; }
    public string? OnlyRightSuccessText { get; set; }
    public override string? DefaultConvertReturnValue { get; set; }

    public override string? ConvertFrom(PairingResult value, CultureInfo? culture) => value switch
    {
        PairingResult.Success => SuccessText,
        PairingResult.Failed => FailedText,
        PairingResult.LeftSuccess => LeftSuccessText,
        PairingResult.RightSuccess => RightSuccessText,
        PairingResult.OnlyLeftSuccess => OnlyLeftSuccessText,
        PairingResult.OnlyRightSuccess => OnlyRightSuccessText,
        _ => ProgressText
    };
}
