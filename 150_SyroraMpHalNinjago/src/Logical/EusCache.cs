/*
 * Keeps a last-known copy of end-user setting values, grouped by RAM location, scope and id, so a
 * later request can be cut down to only the values that are new or differ. AddOrUpdate merges
 * incoming values into the cache, and GetChangedEndUserSettings filters a request against it. The
 * two Clear overloads drop everything or only named values. Scopes "global" and "0" are keyed with
 * id 0 in both AddOrUpdate and GetChangedEndUserSettings. The AreEqual extension does the
 * per-value comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// An internal class used for EusCache<see cref="EusCache"/>
    /// </summary>
    internal class EusCache : IEusCache
    {
        /// <summary>
        /// The outer key is (RAM location, scope, normalised id). The inner dictionary maps each
        /// setting name to its last stored value.
        /// </summary>
        internal readonly Dictionary<(RamLocation ramLocation, string scope, int id), Dictionary<string, object>> cache;
        private readonly ILogger logger;

        public EusCache()
        {
            cache = new Dictionary<(RamLocation ramLocation, string scope, int id), Dictionary<string, object>>();
            // LoggerProvider.Instance may be null, which leaves logger null; that is why every log
            // call is null-conditional.
            logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        public void Clear()
        {
            cache.Clear();
            logger?.Debug(() => "EUS Cache is now cleared");
        }

        /// <summary>
        /// A null sequence is ignored. Values overwrite existing ones by name, so cached names
        /// absent from the input stay cached, and a group is created on first use even if it
        /// receives no values.
        /// </summary>
        public void AddOrUpdate(IEnumerable<EndUserSettings> endUserSettings)
        {
            if (endUserSettings == null)
            {
                return;
            }

            foreach (EndUserSettings endUserSetting in endUserSettings)
            {
                RamLocation ramLocation = endUserSetting.RamLocation;
                string scope = endUserSetting.Scope;
                // The scope string stays in the key, so "global" and "0" remain separate entries.
                // For example, scope "global" with Id 7 is keyed (location, "global", 0), while
                // scope "1" with Id 7 is keyed (location, "1", 7).
                int id = endUserSetting.Scope == "global" || endUserSetting.Scope == "0" ? 0 : endUserSetting.Id;

                if (!cache.TryGetValue((ramLocation, scope, id), out Dictionary<string, object> readEus))
                {
                    readEus = new Dictionary<string, object>();
                    cache.Add((ramLocation, scope, id), readEus);
                }

                foreach ((string eusName, object eusData) in endUserSetting.Values)
                {
                    readEus[eusName] = eusData;
                    // The log shows the original Id, not the normalised id used in the key.
                    logger?.Debug(() => $"EUS Cache updated. RamLocation: {ramLocation}, Scope: {endUserSetting.Scope}, Id: {endUserSetting.Id}, Name: {eusName}, Value: {JsonSerializer.Serialize(eusData)}");
                }
            }
        }

        /// <summary>
        /// Checking the cache for the eus and returns the EUS is not found in the cache OR not equal
        /// This method will take a given EndUserSettings and looks up each EUS in the cached dictionary
        /// If an EUS is not found in the cache the eus will be added to the output
        /// If they eus is found it will compare the cached value with provided value.
        /// if not equal added to the output
        /// if equal is not added to the output.
        /// </summary>
        /// <param name="endUserSettings">The eus to check the cache for</param>
        /// <returns>The updated data or the eus itself if not cached</returns>
        public IEnumerable<EndUserSettings> GetChangedEndUserSettings(IEnumerable<EndUserSettings> endUserSettings)
        {
            List<EndUserSettings> updatedEusGetDataResult = new List<EndUserSettings>();

            // A null input gives an empty list.
            if (endUserSettings == null)
            {
                return updatedEusGetDataResult;
            }

            // With nothing cached, the input sequence itself is returned, unfiltered and not
            // copied.
            if (!cache.Any())
            {
                return endUserSettings;
            }

            foreach (EndUserSettings endUserSetting in endUserSettings)
            {
                RamLocation ramLocation = endUserSetting.RamLocation;
                string scope = endUserSetting.Scope;
                int id = endUserSetting.Scope == "global" || endUserSetting.Scope == "0" ? 0 : endUserSetting.Id;

                if (!cache.TryGetValue((ramLocation, scope, id), out Dictionary<string, object> readEus))
                {
                    updatedEusGetDataResult.Add(endUserSetting);
                    continue;
                }

                Dictionary<string, object> valuesToSet = new Dictionary<string, object>();
                foreach ((string name, object value) in endUserSetting.Values)
                {
                    // A cached name is kept only when AreEqual reports a difference, and an
                    // uncached name is always kept. If the comparison throws, both values are
                    // logged and the exception is rethrown, ending the whole call.
                    if (readEus.TryGetValue(name, out object cachedValue))
                    {
                        try
                        {
                            if (!cachedValue.AreEqual(value))
                            {
                                valuesToSet.Add(name, value);
                            }
                        }
                        catch
                        {
                            logger?.Debug(() => $"Comparing EUS data failed. RamLocation: {ramLocation}, Scope: {endUserSetting.Scope}, Id: {endUserSetting.Id}, Name: {name}, Cache value: {JsonSerializer.Serialize(cachedValue)}");
                            logger?.Debug(() => $"Comparing EUS data failed. RamLocation: {ramLocation}, Scope: {endUserSetting.Scope}, Id: {endUserSetting.Id}, Name: {name}, Value: {JsonSerializer.Serialize(value)}");
                            throw;
                        }

                        continue;
                    }

                    valuesToSet.Add(name, value);
                }

                // A setting whose values all match the cache is dropped entirely. Otherwise a new
                // EndUserSettings carries only the differing values, with the original Access,
                // location, scope and un-normalised Id. For example, if "a" matches, "b" differs
                // and "c" is uncached, the output holds "b" and "c".
                if (valuesToSet.Any())
                {
                    EndUserSettings eusInput = new EndUserSettings(endUserSetting.Access, endUserSetting.RamLocation, endUserSetting.Scope, endUserSetting.Id, valuesToSet);
                    updatedEusGetDataResult.Add(eusInput);
                }
            }

            return updatedEusGetDataResult;
        }

        /// <summary>
        /// A null list returns early. Otherwise each non-empty name is removed from every group,
        /// and any group left empty is dropped, including ones AddOrUpdate created with no values.
        /// </summary>
        public void Clear(IEnumerable<string> eusNames)
        {
            if (eusNames == null)
            {
                return;
            }

            foreach (string name in eusNames.Where(x => !string.IsNullOrEmpty(x)))
            {
                foreach (KeyValuePair<(RamLocation ramLocation, string scope, int id), Dictionary<string, object>> cachedEus in cache)
                {
                    if (cachedEus.Value.ContainsKey(name))
                    {
                        cachedEus.Value.Remove(name);
                        logger?.Debug(() => $"EUS '{name}' has been removed from cache");
                    }
                }
            }

            (RamLocation ramLocation, string scope, int id)[] emptyEntries = cache.Where(kvp => !kvp.Value.Any()).Select(kvp => kvp.Key).ToArray();
            // The keys are collected with ToArray first, because removing from cache while its
            // Where query is still enumerating would throw InvalidOperationException.
            foreach ((RamLocation ramLocation, string scope, int id) key in emptyEntries)
            {
                cache.Remove(key);
            }
        }
    }

    internal static class EusExtensions
    {
        /// <summary>
        /// Both arguments are cast with "as" to Dictionary&lt;string, object&gt; holding a "value"
        /// entry, and the result is false when either lacks that key. Non-dictionary values compare
        /// with Equals. Dictionary values compare with SequenceEqual, which is order-sensitive, one
        /// or two levels deep.
        /// </summary>
        internal static bool AreEqual(this object thisEus, object otherEus)
        {
            var thisEusDict = thisEus as Dictionary<string, object>;
            var otherEusDict = otherEus as Dictionary<string, object>;

            if (thisEusDict.TryGetValue("value", out var value) && otherEusDict.TryGetValue("value", out var otherValue))
            {
                if (value is Dictionary<string, object> thisValue)
                {
                    var otherValueDict = otherValue as Dictionary<string, object>;
                    // The first inner value decides whether this is a nested comparison. An empty
                    // dictionary is compared as a flat one.
                    if (thisValue.FirstOrDefault().Value is Dictionary<string, object>)
                    {
                        // In the nested case the counts must match and each inner dictionary is
                        // looked up by key, so outer key order does not matter but order inside
                        // each inner dictionary does.
                        if (thisValue.Count != otherValueDict.Count)
                        {
                            return false;
                        }

                        foreach (KeyValuePair<string, object> kvp in thisValue)
                        {
                            if (!otherValueDict.TryGetValue(kvp.Key, out var otherVal))
                            {
                                return false;
                            }

                            var thisValDict = kvp.Value as Dictionary<string, object>;
                            if (!thisValDict.SequenceEqual(otherVal as Dictionary<string, object>))
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                    else
                    {
                        return thisValue.SequenceEqual(otherValueDict);
                    }
                }
                else
                {
                    // This uses the boxed value's own Equals, so numbers of different types, such
                    // as int 1 and long 1, compare unequal.
                    return value.Equals(otherValue);
                }
            }

            return false;
        }
    }
}
