#pragma warning disable 1591

namespace Syrora.OneApp.Module.HearingAids.Core {
	
	
	public class Resource : global::_Microsoft.Android.Resource.Designer.Resource {
		
		public Resource() {
		}
	}
}
#pragma warning restore 1591
