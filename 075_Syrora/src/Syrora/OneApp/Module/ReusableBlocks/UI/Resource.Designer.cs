#pragma warning disable 1591
using _Microsoft.Android.Resource.Designer;

namespace Syrora.OneApp.Module.ReusableBlocks.UI {
    
    
    public class Resource : _Microsoft.Android.Resource.Designer.Resource {
        public Resource() {
        }
    }
}
