/*
 * Names the visual state group for bar elements, and its state names, from ProgressState members
 * so each name equals a Status value's ToString text.
 */
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public static class VisualStatesBarElement
{
    public const string GroupName = "VisualStatesBarElement";

    public static readonly string None = ProgressState.None.ToString();
    public static readonly string Success = ProgressState.Success.ToString();
    public static readonly string Failed = ProgressState.Failed.ToString();
    public static readonly string Active = ProgressState.Active.ToString();
}
