/*
 * Derives from the Android resource designer class and adds no members.
 */
namespace Syrora.OneApp.Lib.Configuration
{
	public class Resource : _Microsoft.Android.Resource.Designer.Resource
	{
	}
}
