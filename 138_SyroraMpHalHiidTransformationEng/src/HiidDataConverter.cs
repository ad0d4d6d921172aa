/*
 * Serializes HiidData to a nested JSON document and reads it back with the serializer's default
 * handling. Write produces a HIIDConfiguration object holding MetaData with the interface version,
 * and a HIID object that groups properties by the middle segment of their dotted key. Strings,
 * ints and uints become JSON values and int arrays become arrays. Version and DateTime values
 * become objects cut to the dimension count the definition collection gives for that property.
 */
using System;
using System.Linq;
using System.Text.Json;
using Syrora.MpHal.HearingInstrumentContracts;
using System.Text.Json.Serialization;
using Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

namespace Syrora.MpHal.HiidTransformationEngine
{
    public class HiidDataConverter : JsonConverter<HiidData>
    {
        /// <summary>
        /// Consulted only for Version and DateTime values, to get the dimension count of the
        /// property being written.
        /// </summary>
        private readonly IHiidDefinitionCollection definitionCollection;

        internal HiidDataConverter(
            IHiidDefinitionCollection definitionCollection)
        {
            this.definitionCollection = definitionCollection;
        }
        public override HiidData Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Deserializing with the same options that hold this converter would call Read again,
            // so a copy of the options without it is used.
            var readOptions = new JsonSerializerOptions(options);
            // The loop walks backwards so that each removal does not shift indices still to be
            // visited, and it removes every HiidDataConverter, not just this instance.
            for (int i = readOptions.Converters.Count - 1; i >= 0; i--)
            {
                if (readOptions.Converters[i] is HiidDataConverter)
                {
                    readOptions.Converters.RemoveAt(i);
                }
            }
            // With the converter removed, the reader is consumed under the default rules for
            // HiidData plus any other converters the options carry.
            return JsonSerializer.Deserialize<HiidData>(ref reader, readOptions);
        }

        public override void Write(Utf8JsonWriter writer, HiidData value, JsonSerializerOptions options)
        {
            // The outer object holds a single HIIDConfiguration property, whose object carries
            // MetaData first and then HIID.
            writer.WriteStartObject();
            this.WriteHiidConfiguration(writer, value);
            writer.WriteEndObject();
        }

        private void WriteHiidConfiguration(Utf8JsonWriter writer, HiidData value)
        {
            writer.WriteStartObject("HIIDConfiguration");
            this.WriteMetaData(writer, value);
            this.WriteHiid(writer, value);
            writer.WriteEndObject();
        }

        private void WriteMetaData(Utf8JsonWriter writer, HiidData value)
        {
            writer.WriteStartObject("MetaData");
            writer.WriteString("HIIDInterfaceVersion", value.Version.ToString());
            writer.WriteEndObject();
        }

        private void WriteHiid(Utf8JsonWriter writer, HiidData value)
        {
            writer.WriteStartObject("HIID");
            var dataGroups = value.Properties.Select(p =>
                {
                    // A key such as A.Tone.Gain yields entry Tone and name Gain, and any segments
                    // after the third are dropped. A key with fewer than three segments throws
                    // IndexOutOfRangeException when the groups are enumerated.
                    var split= p.Key.Split('.');
                    // split[0] is object name unused -> split at index 1 and 2
                    return new { Entry = split[1], Name = split[2], FullHiidKey = p.Key, HiidPropertyValue = p.Value };
                }).GroupBy(v => v.Entry);

            // GroupBy keeps groups in the order each entry first appears, so an entry becomes one
            // nested object even when its properties are not adjacent in the input.
            foreach (var dataGroup in dataGroups)
            {
                writer.WriteStartObject(dataGroup.Key);
                foreach (var dataEntry in dataGroup)
                {
                    switch (dataEntry.HiidPropertyValue)
                    {
                        case string stringValue:
                            writer.WriteString(dataEntry.Name, stringValue);
                            break; 
                        case Version version:
                            writer.WriteStartObject(dataEntry.Name);
                            var dimension = this.definitionCollection.GetProperty(dataEntry.FullHiidKey).Dimensions[0];
                            // Only dimensions 1 to 3 are accepted. For example, version 4.2.9 with
                            // dimension 2 writes Major 4 and Minor 2.
                            if (dimension < 1 || dimension > 3)
                            {
                                throw new InvalidOperationException($"Dimension size of {dimension} not supported.");
                            }
                            writer.WriteNumber("Major", version.Major);
                            if (dimension > 1)
                            {
                                writer.WriteNumber("Minor", version.Minor);
                            }
                            if (dimension > 2)
                            {
                                // The third part is written under the name Revision but is taken
                                // from Version.Build, so with dimension 3 version 4.2.9 adds
                                // Revision 9.
                                writer.WriteNumber("Revision", version.Build);
                            }
                            writer.WriteEndObject();
                            break;
                        // uint is matched as its own type, so the int case never catches it. Both
                        // are written as plain JSON numbers.
                        case uint uintValue:
                            writer.WriteNumber(dataEntry.Name, uintValue);
                            break;
                        case int intValue:
                            writer.WriteNumber(dataEntry.Name, intValue);
                            break;
                        case DateTime dateTime:
                            writer.WriteStartObject(dataEntry.Name);
                            var date = dateTime;
                            // Dates follow the same scheme with up to five parts: dimension 3
                            // writes Year, Month and Day, and dimension 5 adds Hour and Minute.
                            // Seconds are never written.
                            var dateDimension = this.definitionCollection.GetProperty(dataEntry.FullHiidKey).Dimensions[0];
                            if (dateDimension < 1 || dateDimension > 5)
                            {
                                throw new InvalidOperationException($"Dimension size of {dateDimension} not supported.");
                            }

                            writer.WriteNumber("Year", date.Year);
                            if (dateDimension > 1)
                            {
                                writer.WriteNumber("Month", date.Month);
                            }

                            if (dateDimension > 2)
                            {
                                writer.WriteNumber("Day", date.Day);
                            }

                            if (dateDimension > 3)
                            {
                                writer.WriteNumber("Hour", date.Hour);
                            }

                            if (dateDimension > 4)
                            {
                                writer.WriteNumber("Minute", date.Minute);
                            }
                            writer.WriteEndObject();
                            break;
                        // Each element of an int array becomes a bare number in a JSON array named
                        // after the property.
                        case int[] array:
                            writer.WriteStartArray(dataEntry.Name);
                            foreach (int number in array)
                            {
                                writer.WriteNumberValue(number);
                            }
                            writer.WriteEndArray();
                            break;
                        default:
                            // Any other type, such as long, double or bool, ends the write here. A
                            // null value also reaches this case and fails on GetType.
                            throw new NotSupportedException("Type: " + dataEntry.HiidPropertyValue.GetType().FullName + " is not supported.");
                    }
                }
                writer.WriteEndObject();
            }
            writer.WriteEndObject();
        }
    }
}
