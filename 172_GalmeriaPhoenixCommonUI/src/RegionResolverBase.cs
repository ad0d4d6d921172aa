using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// The region a view is shown in: the region its factory names, else the default region (the shell's main region, where
	/// the view controller shows a view whose factory names none). A brand's resolver derives from it.
	/// </summary>
	public abstract class RegionResolverBase : IRegionResolver
	{
		public virtual string DefaultRegion => RegionNames.MainRegion;

		public virtual string ResolveRegion(string viewName, string regionId)
		{
			return string.IsNullOrEmpty(regionId) ? DefaultRegion : regionId;
		}

		/// <summary>
		/// No region excludes another here.
		/// </summary>
		public virtual IEnumerable<string> GetExcludedRegions(string regionName)
		{
			return Enumerable.Empty<string>();
		}
	}
}
