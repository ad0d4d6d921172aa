namespace Syrora.OneApp.Lib.UI
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
