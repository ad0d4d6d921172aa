#pragma warning disable 1591

namespace Syrora.OneApp.Module.PairingFlow.UI {
	
	
	/// <summary>
	///  Fake Resource class.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
	}
}
#pragma warning restore 1591
