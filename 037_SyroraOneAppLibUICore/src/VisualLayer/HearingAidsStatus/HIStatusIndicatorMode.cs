/*
 * Display modes of the hearing aid status indicator, some of them blinking.
 */
namespace Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;

public enum HIStatusIndicatorMode
{
    Disabled,
    Success,
    SuccessBlinking,
    WarningBlinking,
    Error
}
