// using Syrora.OneApp.Lib.UI.Contracts.LogOutHelper; (unresolvable, unused)
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.VisualLayer;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.UI.Visit.MarkupExtensions;
using ReactiveUI;
using ReactiveUI.Maui;
using System;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit;

#pragma warning disable CS0618
public partial class VisitPage : ReactiveContentPage<VisitViewModel>, INavigationAware, IDisposable
#pragma warning restore CS0618
{
    /// <summary>
    /// Fixed self-view bounds as Rect(x, y, width, height): left 24, top 68, width 96, height 123,
    /// so it spans x 24 to 120 and y 68 to 191; static, so every VisitPage instance shares it.
    /// </summary>
    private static readonly Microsoft.Maui.Graphics.Rect _selfViewPosition = new Microsoft.Maui.Graphics.Rect(24, 68, 96, 123);
}
