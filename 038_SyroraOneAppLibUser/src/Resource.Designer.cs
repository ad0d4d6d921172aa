namespace Syrora.OneApp.Lib.User
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource {
        public Resource() {
        }
    }
}
