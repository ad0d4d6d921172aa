using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.UI;
using Syrora.OneApp.Module.HearingAids.UI.HearingAids;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class HearingAidsTapControlView : OneAppContentPage
{
}
