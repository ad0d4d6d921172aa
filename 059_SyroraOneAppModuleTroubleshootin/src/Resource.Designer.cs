#pragma warning disable 1591

namespace Syrora.OneApp.Module.Troubleshooting.UI {
    
    
    /// <summary>
    ///  Helper class to reference Assets.
    /// </summary>
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
        
        public Resource() {
        }
    }
}
#pragma warning restore 1591
