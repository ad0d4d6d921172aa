/*
 * Registers the firmware updater screen in "MainRegion", choosing the view class by the
 * ZENTATRA0001 feature toggle while both variants share one view model.
 */
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpdater;

/// <summary>
/// Module registering the firmware updater view.
/// </summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class FirmwareUpdaterModule : Module
{
    [ImportingConstructor]
    public FirmwareUpdaterModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // Both branches use the same name "FirmwareUpdaterView", so the toggle changes only which
        // view class is built, not the registered name, region or view model.
        if (IsFeatureEnabled(FeatureName.ZENTATRA0001)) RegisterViewFactory<FirmwareUpdaterView, FirmwareUpdaterViewModel>("FirmwareUpdaterView", "MainRegion");
        else RegisterViewFactory<FirmwareUpdaterOldView, FirmwareUpdaterViewModel>("FirmwareUpdaterView", "MainRegion");
    }
}
