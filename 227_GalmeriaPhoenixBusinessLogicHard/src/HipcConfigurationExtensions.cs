/*
 * Builds a Hipc configuration from a string-keyed property dictionary by turning each key/value
 * pair into a property entry.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using System.Collections.Generic;
using System.Linq;

internal static class HipcConfigurationExtensions
{
    internal static global::Galmeria.Phoenix.HipcConfiguration ToHipcConfiguration(this IReadOnlyDictionary<string, object> properties)
    {
        return new global::Galmeria.Phoenix.HipcConfiguration
                   {
                       // Entries keep the dictionary's enumeration order, and ToArray materialises
                       // them immediately.
                       Properties = properties.Select(pair => pair.ToPropertyBase()).ToArray(), 
                   };
    }
}
