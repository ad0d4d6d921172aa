/*
 * Reads a date-time HIID property from JSON, where the first entry of Dimensions sets how many
 * components are read, from Year alone (1) up to Millisecond (7). Components that are not read
 * default to month 1, day 1 and zero time. Values going to the chip are cast element by element
 * from doubles to ints.
 */
using System;
using System.Linq;
using System.Text.Json;

namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions
{
    internal class HiidDateTimePropertyDefinition : HiidPropertyDefinition
    {
        /// <summary>
        /// GetProperty throws when a required component is missing, and the DateTime constructor
        /// throws ArgumentOutOfRangeException for values outside its ranges, such as Month 13.
        /// </summary>
        public override object FromJson(JsonProperty token)
        {
            // Dimensions[0] counts components in the order Year, Month, Day, Hour, Minute, Second,
            // Millisecond; for example, 3 reads Year, Month and Day and gives midnight of that
            // day.
            switch (Dimensions[0])
            {
                // Only Year is read, so the result is the first of January of that year.
                case 1:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        1,
                        1);
                case 2:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        token.Value.GetProperty("Month").GetInt32(),
                        1);
                case 3:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        token.Value.GetProperty("Month").GetInt32(),
                        token.Value.GetProperty("Day").GetInt32(),
                        0,
                        0,
                        0);
                case 4:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        token.Value.GetProperty("Month").GetInt32(),
                        token.Value.GetProperty("Day").GetInt32(),
                        token.Value.GetProperty("Hour").GetInt32(),
                        0,
                        0);
                case 5:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        token.Value.GetProperty("Month").GetInt32(),
                        token.Value.GetProperty("Day").GetInt32(),
                        token.Value.GetProperty("Hour").GetInt32(),
                        token.Value.GetProperty("Minute").GetInt32(),
                        0);
                case 6:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        token.Value.GetProperty("Month").GetInt32(),
                        token.Value.GetProperty("Day").GetInt32(),
                        token.Value.GetProperty("Hour").GetInt32(),
                        token.Value.GetProperty("Minute").GetInt32(),
                        token.Value.GetProperty("Second").GetInt32());
                case 7:
                    return new DateTime(
                        token.Value.GetProperty("Year").GetInt32(),
                        token.Value.GetProperty("Month").GetInt32(),
                        token.Value.GetProperty("Day").GetInt32(),
                        token.Value.GetProperty("Hour").GetInt32(),
                        token.Value.GetProperty("Minute").GetInt32(),
                        token.Value.GetProperty("Second").GetInt32(),
                        token.Value.GetProperty("Millisecond").GetInt32());
                // A count outside 1 to 7 has no matching set of components and throws.
                default:
                    throw new InvalidOperationException("Dimension is out of range");
            }
        }

        /// <summary>
        /// The chip value must be a double array; each element is truncated toward zero, so 12.9
        /// becomes 12 and -1.5 becomes -1.
        /// </summary>
        protected override object ConvertToChipRegisterValue(object chipValue)
        {
            return ((double[])chipValue).Select((value) => (int)value).ToArray();
        }
    }
}
