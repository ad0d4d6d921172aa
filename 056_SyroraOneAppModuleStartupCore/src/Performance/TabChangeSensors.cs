/*
 * Maps a tab module to the performance sensor name recorded for switching to that tab; the three
 * known tabs get names under the BaseSensorName prefix, and any other module gets null.
 */
using Syrora.OneApp.Module.Contracts.Startup.Tabs;

namespace Syrora.OneApp.Module.Startup.Core.Performance;

public static class TabChangeSensors
{
    private const string BaseSensorName = "UX.Home.TabChange";

    public static string? ForTabModule(TabModule tabModule)
    {
        return tabModule switch
        {
            TabModule.HearingAids => "UX.Home.TabChange.HearingAids",
            TabModule.SoundControl => "UX.Home.TabChange.SoundControl",
            TabModule.MenuMore => "UX.Home.TabChange.MenuMore",
            _ => null
        };
    }
}
