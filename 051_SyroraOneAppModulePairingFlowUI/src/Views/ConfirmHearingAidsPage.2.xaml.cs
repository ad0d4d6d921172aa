using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

public partial class ConfirmHearingAidsPage : OneAppContentPage
{
}
