using Microsoft.Maui.Hosting;
using Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

public static class FindMyHearingAidsComposition
{
    public static void ConfigureHandlers(IMauiHandlersCollection handlersCollection)
    {
        // Every FindMyHearingAidMap is rendered through CustomMapHandler instead of the default
        // map handler.
#if ANDROID
        handlersCollection.AddHandler<FindMyHearingAidMap, CustomMapHandler>();
#endif
    }
}
