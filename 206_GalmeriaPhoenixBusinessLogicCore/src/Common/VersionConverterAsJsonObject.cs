/*
 * Writes System.Version through Json.NET, either as a JSON object of six integer fields or as the
 * default string form. The constructor flag picks the form once for each converter instance. A
 * null value becomes JSON null in both forms, and reading always throws, so the converter only
 * serializes.
 */
using Newtonsoft.Json;
using System;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Common
{
    public class VersionConverterAsJsonObject : JsonConverter<Version>
    {
        /// <summary>
        /// We need to serialize version as a json object for top level request field (HIID.ReleasePackageVersion) 
        /// but also support serializing CoreDump entries where Items[x].Version should be serialized as string
        /// </summary>
        private bool SerializeAsObject { get; }

        /// <summary>
        /// Each form needs its own instance, because the flag can't change after construction.
        /// </summary>
        public VersionConverterAsJsonObject(bool serializeAsObject)
        {
            SerializeAsObject = serializeAsObject;
        }

        public override void WriteJson(JsonWriter writer, Version value, JsonSerializer serializer)
        {
            if (value is null)
            {
                writer.WriteNull();
                return;
            }

            if(SerializeAsObject)
            {
                // The serializer's own settings apply to InnerVersion, and its public fields
                // become the object's properties.
                serializer.Serialize(writer, new InnerVersion(value));
                return;
            }

            DefaultVersionConverter.WriteJson(writer, value, serializer);
        }

        public override Version ReadJson(JsonReader reader, Type objectType, Version existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException($"Custom deserialization of System.Version is not implemented");
        }

        private static readonly Newtonsoft.Json.Converters.VersionConverter DefaultVersionConverter = new();

        private class InnerVersion
        {
            public readonly int Major;
            public readonly int Minor;
            public readonly int Build;
            public readonly int Revision;
            public readonly int MajorRevision;
            public readonly int MinorRevision;

            /// <summary>
            /// Parts that were never set stay -1, so new Version(1, 2) gives Build, Revision,
            /// MajorRevision and MinorRevision all -1. A Revision of 65537 splits into
            /// MajorRevision 1 and MinorRevision 1.
            /// </summary>
            public InnerVersion(Version sourceVersion)
            {
                Major = sourceVersion.Major;
                Minor = sourceVersion.Minor;
                Build = sourceVersion.Build;
                Revision = sourceVersion.Revision;
                MajorRevision = sourceVersion.MajorRevision;
                MinorRevision = sourceVersion.MinorRevision;
            }
        }
    }
}
