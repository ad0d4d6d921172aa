using System;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Link label that passes the bracketed parameter to its command unchanged, as a string.
/// </summary>
public sealed class HyperlinkExecutingLabel : CommandExecutingLabelBase<string>
{
    #region fields

    /// <summary>
    /// Default command for the executable links.
    /// </summary>
    private static readonly Lazy<ICommand> TapCommand = new(() => new Command<string>((url) =>
        Launcher.Default.OpenAsync(new Uri(url))));

    #endregion

    #region props

    /// <summary>
    /// This private property hides the bindable Command of the base class, which still reads the
    /// bindable value, so the constructor sets that value to TapCommand as the default.
    /// </summary>
    private ICommand Command { get; } = TapCommand.Value;

    public HyperlinkExecutingLabel()
    {
        base.Command = TapCommand.Value;
    }

    #endregion

    protected override string ConvertCommandParameter(string objectParam)
    {
        return objectParam;
    }
}
