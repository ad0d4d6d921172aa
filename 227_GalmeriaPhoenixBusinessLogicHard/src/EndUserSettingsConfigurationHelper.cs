/*
 * Builds and caches, for each hearing instrument configuration, the list of shared end-user
 * setting names in the General scope. GetSeusUtlNames first asks the settings query service
 * whether the configuration supports any shared settings. It then deserializes the XML settings
 * map and keeps the part of each property name before its first slash. Results are stored in a
 * concurrent dictionary keyed by product model and release package version. Because the class is
 * exported as a singleton, the cache lasts for the whole process and is never cleared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

[Export(new[] { typeof(EndUserSettingsConfigurationHelper) }, IsSingleton = true)]
public class EndUserSettingsConfigurationHelper
{
	private readonly Lazy<IQueryEndUserSettings> queryEndUserSettings;

	private readonly ConcurrentDictionary<GetEndUserSettingsMapCacheKey, string[]> seusNamesCache = new ConcurrentDictionary<GetEndUserSettingsMapCacheKey, string[]>();

	[ImportingConstructor]
	public EndUserSettingsConfigurationHelper(Lazy<IQueryEndUserSettings> queryEndUserSettings)
	{
		this.queryEndUserSettings = queryEndUserSettings;
	}

	public string[] GetSeusUtlNames(HipcConfiguration hiKey)
	{
		// The factory uses the captured hiKey, not the cache key, so the first configuration seen
		// for a given model and version decides the cached result for every later call.
		// ConcurrentDictionary may run the factory more than once under contention, but only one
		// result is stored.
		return seusNamesCache.GetOrAdd(GetEndUserSettingsMapCacheKey.FromHipcConfiguration(hiKey), delegate(GetEndUserSettingsMapCacheKey key)
		{
			if (!queryEndUserSettings.Value.IsAnySharedEndUserSettingsSupported(hiKey))
			{
				return Array.Empty<string>();
			}
			SEUSUnit[] units = GetSharedEndUserSettingsMap(hiKey)?.Units;
			if (units != null && units.Any())
			{
				List<string> names = new List<string>();
				foreach (SEUSUnit unit in units)
				{
					// A null unit makes the comparison null != "General", which is true; the
					// negation then skips that unit.
					if (!(unit?.SEUSScope != "General"))
					{
						SeusProperty[] properties = unit.Properties;
						foreach (SeusProperty property in properties)
						{
							// Only the text before the first slash is kept, so "A/B" and "A/C"
							// both yield "A"; Distinct below removes such repeats.
							names.Add(property.EndUserSettingName.Split('/')[0]);
						}
					}
				}
				return names.Distinct().ToArray();
			}
			return Array.Empty<string>();
		});
	}

	// The query service provides the map as XML; each call builds a new XmlSerializer and reads
	// the whole document into a SharedEndUserSettingsMap.
	private SharedEndUserSettingsMap GetSharedEndUserSettingsMap(HipcConfiguration hiKey)
	{
		using XmlReader xmlReader = queryEndUserSettings.Value.GetSharedEndUserSettingsMap(hiKey).CreateReader();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(SharedEndUserSettingsMap));
		return (SharedEndUserSettingsMap)xmlSerializer.Deserialize(xmlReader);
	}
}
