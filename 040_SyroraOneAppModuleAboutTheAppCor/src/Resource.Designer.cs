namespace Syrora.OneApp.Module.AboutTheApp.Core;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
    public Resource() { }
}
