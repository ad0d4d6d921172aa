namespace Syrora.OneApp.Module.ReusableBlocks.Core {
    
    
     public partial class Resource: global::_Microsoft.Android.Resource.Designer.Resource {

    }
}
