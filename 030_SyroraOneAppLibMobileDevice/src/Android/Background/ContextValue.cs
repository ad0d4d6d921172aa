/*
 * Holds an Android Context set at runtime and falls back to Platform.AppContext until one is set.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Background;

public sealed class ContextValue : IContextValueSetter, IAppContextProvider
{
    private Context? _currentContext;

    public void SetContext(Context context)
    {
        _currentContext = context;
    }

    public Context? AppContext => this._currentContext ?? Platform.AppContext;
}
