using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
using DryIoc;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class HearingAidsTapControlView : OneAppContentPage
{

}
