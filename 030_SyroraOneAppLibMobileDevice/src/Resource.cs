/*
 * Re-exposes the generated Android resource designer class under this library's namespace.
 */
using _Microsoft.Android.Resource.Designer;
namespace Syrora.OneApp.Lib.MobileDevice
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {

    }
}
