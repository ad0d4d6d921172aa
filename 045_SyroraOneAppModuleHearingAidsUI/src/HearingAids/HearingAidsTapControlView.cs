using System.Reactive.Disposables;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
using Microsoft.Maui.Controls.Xaml;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

[XamlFilePath("HearingAids/HearingAidsTapControlView.xaml")]
public sealed partial class HearingAidsTapControlView : OneAppContentPage
{
  /// <summary>
  /// Takes its view model by injection and hands it to the base page, which the page binds to.
  /// </summary>
  public HearingAidsTapControlView(HearingAidsTapControlViewModel hearingAidsTapControlViewModel) : base(hearingAidsTapControlViewModel)
  {
    // Loads the layout from the markup file named in XamlFilePath.
    InitializeComponent();
    // As in the parameterless constructor: the bindings need the named elements made above.
    ApplyTapControlBindings();
  }
}
