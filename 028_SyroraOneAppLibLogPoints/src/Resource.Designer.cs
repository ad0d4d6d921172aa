namespace Syrora.OneApp.Lib.LogPoints
{
    public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
    {
        public Resource()
        {
        }
    }
}
