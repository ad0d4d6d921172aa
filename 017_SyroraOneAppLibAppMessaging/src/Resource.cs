/*
 * Exposes the Android resource designer's members under this library's namespace.
 */
namespace Syrora.OneApp.Lib.AppMessaging
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
