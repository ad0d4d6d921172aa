#pragma warning disable CS1591,CS0612,CS0618

namespace Syrora.OneApp
{
    public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
    }
}
#pragma warning restore CS1591,CS0612,CS0618
