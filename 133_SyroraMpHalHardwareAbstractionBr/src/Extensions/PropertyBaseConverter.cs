/*
 * Turns loosely typed property dictionaries into the configuration library's typed inputs. A whole
 * dictionary becomes a HearingDeviceConfiguration, or each entry becomes a typed SelectionGate.
 * Both entry points reject a null dictionary with ArgumentNullException before converting
 * anything.
 */
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.HardwareAbstractionBridge.Extensions;

public static class PropertyBaseConverter
{
    public static HearingDeviceConfiguration ToHearingDeviceConfiguration(IReadOnlyDictionary<string, object> properties)
    {
        ArgumentNullException.ThrowIfNull(properties);

        return HearingDeviceConfiguration.Create(properties);
    }

    public static SelectionGate[] ToSelectionGateArray(this IReadOnlyDictionary<string, object> properties)
    {
        ArgumentNullException.ThrowIfNull(properties);

        // Produces one gate per entry, in the dictionary's enumeration order.
        return properties.Select(pair => ToSelectionGate(pair)).ToArray();
    }

    private static SelectionGate ToSelectionGate(this KeyValuePair<string, object> pair)
    {
        // Matches on the boxed runtime type only, so a long 5 or a float 1.5 reaches the default
        // branch and throws ArgumentException naming Int64 or Single.
        switch (pair.Value)
        {
            case double d:
                return new SelectionGateDouble { Name = pair.Key, Value = d };

            case int i:
                return new SelectionGateInt { Name = pair.Key, Value = i };

            case string s:                
                return new SelectionGateString { Name = pair.Key, Value = s};

            default:
                throw new ArgumentException("Unsupported value type: " + pair.Value.GetType().Name);
        }
    }
}
