/*
 * Abstracts sending the app to the background behind one platform-dependent call.
 */
namespace Syrora.OneApp.Module.Startup.Core.AppMinimization;

public interface IAppMinimizer
{
    void MinimizeApp();
}
