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
#else
namespace Syrora.OneApp.Module.Startup.Core.AppMinimization;

public sealed class AppMinimizer : IAppMinimizer
{
    // No phone task to send to the back on this host.
    public void MinimizeApp()
    {
    }
}
#endif
