using System.Globalization;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;

namespace Syrora.OneApp.Module.PairingFlow.UI.Converters;

/// <summary>
/// True once detection has failed: the detecting screen then shows its try-again and
/// troubleshooting buttons.
/// </summary>
public sealed class DetectStateToBoolConverter : BaseConverterOneWay<ProgressState, bool>
{
    public override bool DefaultConvertReturnValue { get; set; }

    public override bool ConvertFrom(ProgressState value, CultureInfo? culture) => value is ProgressState.Failed;
}
