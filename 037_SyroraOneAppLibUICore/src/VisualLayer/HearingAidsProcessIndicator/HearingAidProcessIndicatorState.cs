/*
 * Hearing aid process indicator states: none, in progress, success or failed.
 */
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;

public enum HearingAidProcessIndicatorState
{
    None,
    InProgress,
    Success,
    Failed
}
