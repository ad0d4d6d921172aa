using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;

/// <summary>
/// ConfirmHearingAidsPage.
/// </summary>
public partial class ConfirmHearingAidsPage : OneAppContentPage
{
}
