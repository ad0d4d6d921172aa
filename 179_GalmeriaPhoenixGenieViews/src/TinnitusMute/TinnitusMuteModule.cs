using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusMute;

/// <summary>
/// Phoenix module where the logic for Mute Tinnitus view is registered
/// </summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class TinnitusMuteModule : Module
{
    [ImportingConstructor]
    public TinnitusMuteModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    /// <summary>
    /// Only registers the view factory; the view model does its own setup when created.
    /// </summary>
    public override void Initialize()
    {
        // Each mute view is built with a fresh view model, since that view model is exported as
        // non-singleton, and placed in the reusable-part region.
        RegisterViewFactory<TinnitusMuteView, TinnitusMuteViewModel>("TinnitusMuteView", "ReusablePartRegion");
    }
}
