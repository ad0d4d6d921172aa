/*
 * Converts end-user settings between the HAL's string-keyed object dictionaries and the business
 * layer's DictionaryProperty tree of EusEntry items. Going in, ExtractProperty picks a typed
 * property from each value's runtime type, and it recurses through ExtractDictionaryProperty for
 * nested dictionaries. Going out, GetPropertyAsObjectValue unwraps each property to its raw value
 * and rebuilds nested dictionaries the same way. Only double, int, uint, string, double arrays,
 * jagged double matrices and nested dictionaries are supported, and anything else throws.
 */
using System.Collections.ObjectModel;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class EndUserSettingsExtensions
{
    internal static DictionaryProperty? ToPhoenixType(this IReadOnlyDictionary<string, object>? endUserSettings)
    {
        // A null dictionary and an empty dictionary both give null, not an empty "EndUserSettings"
        // property.
        if (endUserSettings == null || !endUserSettings.Any())
        {
            return null;
        }

        var endUserSettingsList = new List<EusEntry>();

        foreach (var key in endUserSettings.Keys)
        {
            var value = endUserSettings[key];
            var propertyValue = ExtractProperty(key, value) as DictionaryProperty;
            endUserSettingsList.Add(new EusEntry(key, propertyValue));
        }

        return new DictionaryProperty("EndUserSettings", endUserSettingsList);
    }

    internal static IReadOnlyDictionary<string, object> ToHalType(this DictionaryProperty endUserSettings)
    {
        Dictionary<string, object> endUserSettingsDict = new();

        foreach (var eusEntry in endUserSettings.Value)
        {
            // This assigns through the indexer, so if two entries share a key the later one wins
            // and nothing throws.
            endUserSettingsDict[eusEntry.Key] = GetPropertyAsObjectValue(eusEntry.Value);
        }

        IReadOnlyDictionary<string, object> endUserSettingsReadOnlyDict = new ReadOnlyDictionary<string, object>(endUserSettingsDict);
        return endUserSettingsReadOnlyDict;
    }
    
    /// <summary>
    /// valueKey names the returned property, while each entry keeps its own key; entries follow the
    /// dictionary's enumeration order.
    /// </summary>
    internal static DictionaryProperty ExtractDictionaryProperty(string valueKey, IReadOnlyDictionary<string, object> halValues)
    {
        var endUserSettingsDict = new List<EusEntry>();

        foreach (var eus in halValues)
        {
            var propertyValue = ExtractProperty(eus.Key, eus.Value);
            endUserSettingsDict.Add(new EusEntry(eus.Key, propertyValue));
        }

        return new DictionaryProperty(valueKey, endUserSettingsDict);
    }

    private static PropertyBase ExtractProperty(string key, object value)
    {
        switch (value)
        {
            case double d:
                return new DoubleProperty(key, d);
            case int i:
                return new IntProperty(key, i);
            case uint ui:
                // Convert.ChangeType throws OverflowException above int.MaxValue, for example for
                // 3000000000u, and a uint that converts comes back from GetPropertyAsObjectValue
                // as an int.
                var converted = Convert.ChangeType(ui, typeof(int));
                return new IntProperty(key, (int)converted);
            case string s:
                return new StringProperty(key, s);
            case double[] vd:
                return new VectorDoubleProperty(key, vd);
            case double[][] md:
                return new MatrixDoubleProperty(key, md);
            case IReadOnlyDictionary<string, object> rod:
                return ExtractDictionaryProperty(key, rod);
            default:
                throw new ArgumentException($"Unrecognized type: {value.GetType()}");
        }
    }

    private static object GetPropertyAsObjectValue(PropertyBase value)
    {
        switch (value)
        {
            case IntProperty p:
                return p.Value;
            case StringProperty p:
                return p.Value;
            case DoubleProperty p:
                return p.Value;
            case VectorDoubleProperty p:
                return p.Value;
            case MatrixDoubleProperty p:
                return p.Value;
            case DictionaryProperty p:
                // Nested levels are rebuilt as a plain Dictionary with Add, so a duplicate key
                // here throws ArgumentException, unlike the top level in ToHalType.
                Dictionary<string, object> endUserSettingsDict = new();
                foreach (EusEntry eusEntry in p.Value)
                {
                    endUserSettingsDict.Add(eusEntry.Key, GetPropertyAsObjectValue(eusEntry.Value));
                }

                return endUserSettingsDict;
            default:
                throw new ArgumentOutOfRangeException($"Unknown property type: {value?.GetType()}");
        }
    }
}
