namespace Syrora.MpHal.Composition.Android.Core {
	public class Resource : _Microsoft.Android.Resource.Designer.Resource {
	}
}
