#pragma warning disable 1591

namespace Syrora.MpHal.Composition.Android
{
	// Intentionally empty, just a placeholder for a resource designer.
	// This works as long as no actual resources are used in this library.
	public class Resource : global::_Microsoft.Android.Resource.Designer.Resource
	{
	}
}
#pragma warning restore 1591
