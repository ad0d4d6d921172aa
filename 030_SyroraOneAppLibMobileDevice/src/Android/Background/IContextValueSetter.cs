/*
 * Write side for storing an Android Context, implemented by ContextValue.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Background;

public interface IContextValueSetter
{
    void SetContext(Context context);
}
