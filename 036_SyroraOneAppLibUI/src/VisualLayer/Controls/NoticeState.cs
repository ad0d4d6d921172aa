/*
 * Tone of a notice: warning, error, success or neutral.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public enum NoticeState
{
    Warning,
    Error,
    Success,
    Neutral
}
