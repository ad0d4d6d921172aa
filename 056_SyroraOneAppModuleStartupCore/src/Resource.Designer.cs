using _Microsoft.Android.Resource.Designer;

namespace Syrora.OneApp.Module.Startup.Core
{
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
    {
    }
}
