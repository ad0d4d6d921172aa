using System.Globalization;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

namespace Syrora.OneApp.Module.PairingFlow.UI.Converters;

/// <summary>
/// Visible when every selected hearing aid connected (both, or the single one).
/// </summary>
public sealed class PairingSuccessToIsVisibleConverter : BaseConverterOneWay<PairingResult, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }

    public override bool ConvertFrom(PairingResult value, CultureInfo? culture) =>
        value is PairingResult.Success or PairingResult.LeftSuccess or PairingResult.RightSuccess;
}

/// <summary>
/// Visible when pairing failed (try again and troubleshooting).
/// </summary>
public sealed class PairingStateFailToIsVisibleConverter : BaseConverterOneWay<PairingResult, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }

    public override bool ConvertFrom(PairingResult value, CultureInfo? culture) => value is PairingResult.Failed;
}

/// <summary>
/// Visible when only one of the two hearing aids connected.
/// </summary>
public sealed class PairingStatePartialSuccessToIsVisibleConverter : BaseConverterOneWay<PairingResult, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }

    public override bool ConvertFrom(PairingResult value, CultureInfo? culture) =>
        value is PairingResult.OnlyLeftSuccess or PairingResult.OnlyRightSuccess;
}
