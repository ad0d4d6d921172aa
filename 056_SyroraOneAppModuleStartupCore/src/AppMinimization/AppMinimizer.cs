#if ANDROID
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Module.Startup.Core.AppMinimization;

public sealed class AppMinimizer : IAppMinimizer
{
    public void MinimizeApp()
    {
        Platform.CurrentActivity?.MoveTaskToBack(true);
    }
}
#endif
