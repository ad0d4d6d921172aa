/*
 * Exposes the Android resource designer class under this library's namespace.
 */
namespace Syrora.OneApp.Lib.Storage
{
	public class Resource : _Microsoft.Android.Resource.Designer.Resource
	{
		public Resource()
		{
        }
    }
}
