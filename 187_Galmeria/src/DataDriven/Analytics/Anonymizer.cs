/*
 * Walks an object graph by reflection and resets each writable public property marked as personal
 * data, going down into reference-typed properties and into collection items; a visited set lets
 * each object be handled once.
 */
using System.Collections;
using System.Reflection;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.DataDriven.Analytics
{
    /// <summary>
    /// Clears every property the data dictionary marks as personal data, in the object and in the
    /// objects and collections it holds.
    /// </summary>
    internal sealed class Anonymizer : IAnonymizer
    {
        public void Anonymize(object data)
        {
            // With reference equality, two distinct objects that are Equals-equal are both
            // anonymized, and cycles end.
            Anonymize(data, new HashSet<object>(ReferenceEqualityComparer.Instance));
        }

        private static void Anonymize(object data, HashSet<object> visited)
        {
            // Strings, primitives and enums have no properties to clear; Add returns false for an
            // object already seen.
            if (data == null || data is string || data.GetType().IsPrimitive || data.GetType().IsEnum || !visited.Add(data))
            {
                return;
            }

            if (data is IEnumerable items)
            {
                foreach (var item in items)
                {
                    Anonymize(item, visited);
                }

                return;
            }

            foreach (var property in data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // An indexer needs arguments for GetValue, so it is skipped.
                if (property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var attribute = property.GetCustomAttribute<DataDictionaryAttribute>();
                if (attribute?.DataSensitivity == Sensitivity.PersonalData && property.CanWrite)
                {
                    // A value type gets its default, so an int becomes 0; a reference type becomes
                    // null.
                    property.SetValue(data, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
                }
                else if (!property.PropertyType.IsValueType && property.PropertyType != typeof(string))
                {
                    Anonymize(property.GetValue(data), visited);
                }
            }
        }
    }
}
