using DryIoc;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using ReactiveUI;
using ReactiveUI.Maui;
using System.Reactive.Disposables;
using System.Reactive.Linq;
// using Syrora.OneApp.Lib.InternalFramework.Models; (no such namespace; nothing used from it)
// using Syrora.OneApp.Lib.InternalFramework.Services; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
// using Syrora.OneApp.Lib.UI.VisualLayer.Templates; (no such namespace; nothing used from it)
// using Syrora.OneApp.Module.HearingAids.Core.Interfaces; (no such namespace; nothing used from it)
// using Syrora.OneApp.Module.HearingAids.Core.ViewModel.TapControl; (no such namespace; nothing used from it)
// using Syrora.OneApp.Module.HearingAids.UI.Resources; (no such namespace; nothing used from it)
// using Syrora.OneApp.Module.HearingAids.UI.Settings; (no such namespace; nothing used from it)

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids
{
    public sealed partial class HearingAidsTapControlView : OneAppContentPage
    {
    }
}
