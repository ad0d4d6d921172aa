using DryIoc;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using ReactiveUI;
using ReactiveUI.Maui;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.InternalFramework.Models;
using Syrora.OneApp.Lib.InternalFramework.Services;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Lib.UI.VisualLayer.Templates;
using Syrora.OneApp.Module.HearingAids.Core.Interfaces;
using Syrora.OneApp.Module.HearingAids.Core.ViewModel.TapControl;
using Syrora.OneApp.Module.HearingAids.UI.Resources;
using Syrora.OneApp.Module.HearingAids.UI.Settings;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids
{
    public sealed partial class HearingAidsTapControlView : OneAppContentPage
    {
    }
}
