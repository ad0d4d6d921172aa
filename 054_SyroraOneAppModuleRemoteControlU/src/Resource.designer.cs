namespace Syrora.OneApp.Module.RemoteControl.UI
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
	{
		public Resource()
		{
		}
	}
}
