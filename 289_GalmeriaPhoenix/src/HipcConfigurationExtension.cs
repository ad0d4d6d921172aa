/*
 * Converts between HipcConfiguration and HearingDeviceConfiguration through a name-to-value
 * dictionary. Only string, uint and Version values survive the trip in either direction, and any
 * other property type or value type throws.
 */
namespace Galmeria.Phoenix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Syrora.MpConfig;

    public static class HipcConfigurationExtension
    {
        /// <summary>
        /// A null input gives null, and a configuration with null Properties gives an empty
        /// HearingDeviceConfiguration.
        /// </summary>
        public static HearingDeviceConfiguration ToHearingDeviceConfiguration(this HipcConfiguration input)
        {
            if (input == null)
            {
                return null;
            }

            if (input.Properties == null)
            {
                return new HearingDeviceConfiguration();
            }

            // Dictionary.Add throws ArgumentException when two properties share a Name, so names
            // must be unique.
            var c = new Dictionary<string, object>();
            foreach (var p in input.Properties)
            {
                switch (p)
                {
                    case StringProperty sp:
                        c.Add(sp.Name, sp.Value);
                        break;
                    case UIntProperty iProp:
                        c.Add(iProp.Name, iProp.Value);
                        break;
                    case VersionProperty vProp:
                        c.Add(vProp.Name, vProp.Value);
                        break;

                    default:
                        // The null-conditional lets a null array element reach this line, where it
                        // produces a message without a type name.
                        throw new ArgumentException(p?.GetType().Name + " is not supported as part of HearingDeviceConfiguration");
                }
            }

            // The collected pairs are handed to HearingDeviceConfiguration.Create to build the
            // result.
            return HearingDeviceConfiguration.Create(c);
        }

        public static HipcConfiguration ToHipcConfiguration(this HearingDeviceConfiguration input)
        {
            if (input is null)
            {
                return null;
            }

            // The order of the props array follows the enumeration order of input.Properties.
            var c = input.Properties;
            var props = new PropertyBase[c.Count];

            for (var i = 0; i < c.Count; i++)
            {
                var p = c.ElementAt(i);
                switch (p.Value)
                {
                    case string v:
                        props[i] = new StringProperty(p.Key, v);
                        break;
                    // Only an exact uint matches here. A boxed int or long falls through to the
                    // default case and throws.
                    case uint d:
                        props[i] = new UIntProperty(p.Key, d);
                        break;
                    case Version v:
                        props[i] = new VersionProperty(p.Key, v);
                        break;

                    default:
                        // A null value also ends up here, because no type pattern matches null.
                        throw new ArgumentException(p.Value?.GetType().Name + " is not supported as part of HipcConfiguration");
                }
            }

            return new HipcConfiguration { Properties = props };
        }


        /// <summary>
        /// Unlike ToHearingDeviceConfiguration, this method does not check for null, so input and
        /// input.Properties must both be set.
        /// </summary>
        public static Dictionary<string, object> ToPropertyDictionary(this HipcConfiguration input)
        {
            var dict = new Dictionary<string, object>();
            foreach (var property in input.Properties)
            {
                switch (property)
                {
                    case StringProperty sProp:
                        dict.Add(property.Name, sProp.Value);
                        break;
                    case VersionProperty vProp:
                        dict.Add(property.Name, vProp.Value);
                        break;
                    case UIntProperty uProp:
                        dict.Add(property.Name, uProp.Value);
                        break;
                    default:
                        // This throws NotSupportedException instead of ArgumentException, and the
                        // message leaves out the offending type.
                        throw new NotSupportedException("The type of propertyBase is not supported.");
                }
            }

            return dict;
        }
    }
}
