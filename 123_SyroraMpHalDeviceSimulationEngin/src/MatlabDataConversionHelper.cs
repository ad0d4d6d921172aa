using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Helper methods for converting the data from Matlab environment in to .NET data types
    /// </summary>
    static class MatlabDataConversionHelper
    {
        #region Dsp settings

        /// <summary>
        /// Constructs a strongly typed instances of Dsp settings
        /// </summary>
        /// <param name="dspParams">Parameters coming from Mat-file</param>
        /// <param name="probeNames">Names of the probes coming from Mat-file</param>
        /// <returns></returns>
        public static Settings[] ExtractDspSettings(this IDictionary<string, object> dspParams, string[] probeNames)
        {
            // The four settings are built from the same dictionary and share the same probe name
            // array; the order of the array is the order callers receive them in.
            return new Settings[]
            {
                ExtractSettings<DspAnalysisSettings>(dspParams, probeNames),
                ExtractSettings<DspDirectionalitySettings>(dspParams, probeNames),
                ExtractSettings<DspGainPathSettings>(dspParams, probeNames),
                ExtractSettings<DspSynthesisSettings>(dspParams, probeNames)
            };
        }

        /// <summary>
        /// Constructs a strongly typed instance of the <see cref="Settings"/>
        /// </summary>
        /// <typeparam name="T">Type of settings, derived from <see cref="Settings"/></typeparam>
        /// <param name="dspParams">Parameters coming from Mat-file</param>
        /// <param name="probeNames">Names of the probes coming from Mat-file</param>
        /// <returns>Returns an instance of class derived from <see cref="Settings"/></returns>
        public static T ExtractSettings<T>(this IDictionary<string, object> dspParams, string[] probeNames) where T : Settings
        {
            // The nested extraction is called without probe names, so the top-level instance gets
            // them assigned here afterwards.
            var instanceOfSettings = (T)ExtractSettingValues(typeof(T), dspParams);
            instanceOfSettings.ProbeNames = probeNames;
            return instanceOfSettings;
        }

        /// <summary>
        /// Constructs a strongly typed instance of <paramref name="type"/>
        /// </summary>
        /// <param name="type">Type of the settings. Has to be a class</param>
        /// <param name="dspParams">Parameters coming from Mat-file</param>
        /// <param name="subClassNameEnd">End of the subclass name if it has to stripped from parameter names coming from Matlab</param>
        /// <param name="probeNames">Names of the probes coming from Mat-file</param>
        /// <returns></returns>
        private static object ExtractSettingValues(Type type, IDictionary<string, object> dspParams, string subClassNameEnd = "", string[] probeNames = null)
        {
            // Requires a public parameterless constructor on every settings type and on every
            // nested property type, or this throws.
            var settings = Activator.CreateInstance(type); // Create instance of given type

            // Every public property is visited, including ones with no matching key, which fall
            // through to the dictionary or recursive branches below.
            foreach (PropertyInfo prop in type.GetProperties())
            {
                //sets the property value if it exists as such in the 'dspParams' dictionary
                var settingName = dspParams.ContainsKey(prop.Name) ? prop.Name :
                        //if it doesn't exist as such, the name with a lower-case first letter is used
                        prop.Name[0].ToString().ToLowerInvariant() + prop.Name.Substring(1);
                // Lookup is exact first, then with a lower-case first letter; any other casing
                // difference is not matched here.
                if (dspParams.ContainsKey(settingName))
                {
                    //sets the property value if it is a primitive type
                    object value = dspParams[settingName];
                    //since Matlab uses doubles by default, ints are converted back to ints from doubles (in Matlab everything is a matrix, so values are in the form of double[][])
                    if (prop.PropertyType == typeof(int))
                    {
                        // Convert.ToInt32 rounds a double to the nearest integer, with halves
                        // going to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
                        value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    }
                    if (prop.PropertyType == typeof(bool))
                    {
                        // Any non-zero number becomes true and zero becomes false.
                        value = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    }
                    // int[] has to be converted from the double[] as well:
                    if (prop.PropertyType == typeof(int[]))
                    {
                        // The stored value must already be a double[], otherwise the cast throws;
                        // each element is rounded the same way as a single int.
                        value = ((double[])value).Select(Convert.ToInt32).ToArray();
                    }
                    // For other property types the value is assigned as is, so its runtime type
                    // must already match the property type or SetValue throws.
                    prop.SetValue(settings, value);
                }
                else if (settingName == "probeNames")
                {
                    // This branch only runs when no "probeNames" key exists in the dictionary;
                    // nested calls pass null here.
                    prop.SetValue(settings, probeNames);
                }
                // is it a dictionary?
                else if (prop.PropertyType.IsGenericType && (prop.PropertyType.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
                {
                    var valueType = prop.PropertyType.GetGenericArguments()[1];
                    // Every key that starts with the property name, ignoring case, becomes an
                    // entry whose key is the remainder of the name.
                    prop.SetValue(settings, GetDictionary(valueType, dspParams, settingName));
                }
                // call recursively for a sub-instance
                else
                {
                    // A property with no direct key is treated as a nested settings class, filled
                    // from the keys prefixed by its name. A value-type or string property with no
                    // key also lands here and is created from an empty prefix match.
                    prop.SetValue(settings, ExtractSettingValues(prop.PropertyType, GetSubDspParams(dspParams, settingName, subClassNameEnd)));
                }
            }
            return settings;
        }

        private static Dictionary<string, object> GetSubDspParams(IDictionary<string, object> dspParams, string subClassName, string subClassNameEnd)
        {
            var subDspParams = new Dictionary<string, object>();
            // The prefix match ignores case, but the Replace below is case-sensitive, so a key
            // that differs only in case keeps its prefix.
            foreach (var kvp in dspParams.Where(kvp => kvp.Key.StartsWith(subClassName, StringComparison.OrdinalIgnoreCase)))
            {
                // Replace removes every occurrence of the prefix, not only the leading one; for
                // example prefix "gain" turns "gainMaxgain" into "Max".
                var newKey = kvp.Key.Replace(subClassName, "");
                newKey = subClassNameEnd.Length == 0 ? newKey : newKey.Replace(subClassNameEnd, "");
                // If two keys reduce to the same name, the later one overwrites the earlier one.
                subDspParams[newKey] = kvp.Value;
            }
            return subDspParams;
        }

        private static object GetDictionary(Type valueType, IDictionary<string, object> dspParams, string subClassName)
        {
            var dictionaryType = typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType);
            var dictionaryInstance = Activator.CreateInstance(dictionaryType);
            var subDspParams = dspParams.Where(kvp => kvp.Key.StartsWith(subClassName, StringComparison.OrdinalIgnoreCase));
            foreach (var kvp in subDspParams)
            {
                var itemSetter = dictionaryType.GetMethod("set_Item");
                // Values are passed untyped, so each one must already be an instance of the
                // dictionary value type or the invoke throws.
                itemSetter.Invoke(dictionaryInstance, new[] {kvp.Key.Replace(subClassName, ""), kvp.Value});
            }
            return dictionaryInstance;
        }

        #endregion
    }
}
