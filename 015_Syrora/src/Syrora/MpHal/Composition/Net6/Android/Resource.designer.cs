#pragma warning disable 1591

namespace Syrora.MpHal.Composition.Net6.Android {
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}
#pragma warning restore 1591
