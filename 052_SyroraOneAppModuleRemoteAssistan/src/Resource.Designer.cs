namespace Syrora.OneApp.Module.RemoteAssistance.Core {
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource{
        
        public Resource() {
        }
    }
}
