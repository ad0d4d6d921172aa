namespace Syrora.OneApp.Lib.Hal.Wrapper
{
	public class Resource : _Microsoft.Android.Resource.Designer.Resource
	{
		public Resource()
		{
		}
	}
}
