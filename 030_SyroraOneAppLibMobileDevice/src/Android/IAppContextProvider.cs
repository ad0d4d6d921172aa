/*
 * Read-only access to an Android Context, which may be null.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android;

public interface IAppContextProvider
{
    Context? AppContext { get; }
}
