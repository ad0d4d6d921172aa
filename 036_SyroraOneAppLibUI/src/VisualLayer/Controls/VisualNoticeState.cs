/*
 * Exposes the NoticeState member names as strings for the visual state group named by GroupName.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class VisualNoticeState
{
    public const string GroupName = "VisualNoticeState";
        
    /// <summary>
    /// Each value is the enum member's name.
    /// </summary>
    public static readonly string Neutral = NoticeState.Neutral.ToString();

    public static readonly string Success = NoticeState.Success.ToString();

    public static readonly string Error = NoticeState.Error.ToString();

    public static readonly string Warning = NoticeState.Warning.ToString();
}
