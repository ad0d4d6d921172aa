using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.RemoteControl.UI.Tinnitus
{
    public sealed partial class TinnitusLearnMoreView : OneAppFullScreenOverlay
    {
    }
}
