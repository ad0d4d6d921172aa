using System.Collections.Generic;


namespace Galmeria.Phoenix.Application.ApplicationCore
{

	/// <summary>
	/// Interface for the RegionViewResolver.
	/// </summary>
	public interface IRegionResolver
	{
		/// <summary>
		/// Gets the region for a given view and regionId based on the view.
		/// </summary>
		/// <param name="viewName"></param>
		/// <param name="regionId"></param>
		/// <returns></returns>
		string ResolveRegion(string viewName, string regionId);

		/// <summary>
		/// Default region name or the name of the default region from one of the user settings
		/// </summary>
		/// Returns default region name:
		/// <returns></returns>
		public string DefaultRegion { get; }
		/// <summary>
		/// Returns the regions excluded for the named region; the result may be empty.
		/// </summary>
		IEnumerable<string> GetExcludedRegions(string regionName);
	}
}
