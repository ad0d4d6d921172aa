/*
 * Progress bar states: none, active, success or failed.
 */
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;

public enum ProgressState
{
    None,
    Active,
    Success,
    Failed
}
