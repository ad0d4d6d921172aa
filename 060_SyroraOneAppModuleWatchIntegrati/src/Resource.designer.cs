#pragma warning disable 1591

namespace Syrora.OneApp.Module.WatchIntegration.Core {
	
	
	/// <summary>
	///  Stubbed class for Resource
	/// </summary>
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
		
		public Resource() : 
				base() {
		}
	}
}
#pragma warning restore 1591
