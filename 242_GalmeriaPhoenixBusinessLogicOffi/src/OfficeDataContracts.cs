using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    // The office data contracts the office service interfaces pass; members are added as their callers come into the build.

    /// <summary>
    /// The summary of an office client: its id, birth date and latest session.
    /// </summary>
    [DataContract]
    public class OfficeClientSummary
    {
        [DataMember]
        public OfficeClientId ClientId { get; set; }

        [DataMember]
        public DateTime BirthDate { get; set; }

        [DataMember]
        public OfficeSessionSummary LatestSessionSummary { get; set; }
    }

    [DataContract]
    public class DataItem
    {
    }

    /// <summary>
    /// An audiogram record of the office: both sides' audiogram sets with the record's id, module and date.
    /// </summary>
    [DataContract]
    public class OfficeAudiogramData
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public int ModuleId { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public double? AudibleContrastThreshold { get; set; }

        [DataMember]
        public bool HasIgnoredAidedMeasurementPoints { get; set; }

        [DataMember]
        public Sideable<OfficeAudiogramSet> Audiogram { get; set; }
    }

    /// <summary>
    /// The air-conduction, bone-conduction and UCL audiograms of one side.
    /// </summary>
    [DataContract]
    public class OfficeAudiogramSet
    {
        [DataMember]
        public OfficeAudiogram ACAudiogram { get; set; }

        [DataMember]
        public OfficeAudiogram BCAudiogram { get; set; }

        [DataMember]
        public OfficeAudiogram UCLAudiogram { get; set; }

        [DataMember]
        public OfficeAudiometryData AudiometryData { get; set; }
    }

    /// <summary>
    /// One audiogram: values at frequencies, with the tags of the points that carry one.
    /// </summary>
    [DataContract]
    public class OfficeAudiogram : IEquatable<OfficeAudiogram>
    {
        [DataMember]
        public double[] Frequencies { get; set; }

        [DataMember]
        public double[] Values { get; set; }

        [DataMember]
        public OfficeMeasurementPointTag[] MeasurementPointTags { get; set; }

        public bool Equals(OfficeAudiogram other)
        {
            if (other == null)
            {
                return false;
            }

            return Same(Frequencies, other.Frequencies) && Same(Values, other.Values) && Same(MeasurementPointTags, other.MeasurementPointTags);
        }

        public override bool Equals(object obj) => Equals(obj as OfficeAudiogram);

        public override int GetHashCode() => HashCode.Combine(Frequencies?.Length ?? 0, Values?.Length ?? 0);

        private static bool Same<T>(T[] one, T[] other)
        {
            return (one ?? Array.Empty<T>()).AsSpan().SequenceEqual(other ?? Array.Empty<T>());
        }
    }

    /// <summary>
    /// The tag of one measured point of an audiogram.
    /// </summary>
    [DataContract]
    public class OfficeMeasurementPointTag : IEquatable<OfficeMeasurementPointTag>
    {
        [DataMember]
        public double Frequency { get; set; }

        [DataMember]
        public OfficeAudiogramMeasurementTag MeasurementTag { get; set; }

        public bool Equals(OfficeMeasurementPointTag other) => other != null && Frequency.Equals(other.Frequency) && MeasurementTag == other.MeasurementTag;

        public override bool Equals(object obj) => Equals(obj as OfficeMeasurementPointTag);

        public override int GetHashCode() => HashCode.Combine(Frequency, MeasurementTag);
    }

    [DataContract]
    public class OfficeCapabilities
    {
    }

    [DataContract]
    public class OfficeClientData
    {
    }

    [DataContract]
    public class OfficeClientRepositorySummary
    {
    }

    [DataContract]
    public class OfficeClientSessionSummary
    {
    }

    [DataContract]
    public class OfficeConfiguration
    {
    }

    [DataContract]
    public class OfficeConnectionParameters
    {
    }

    [DataContract]
    public class OfficeDeviceSummary
    {
    }

    [DataContract]
    public class OfficeHipaaActivityLog
    {
    }

    [DataContract]
    public class OfficeMigratorInfo
    {
    }

    [DataContract]
    public class OfficeMigratorReport
    {
    }

    [DataContract]
    public class OfficeModuleDescriptor
    {
    }

    [DataContract]
    public class OfficeRemData
    {
    }

    [DataContract]
    public class OfficeServerMachineSummary
    {
    }

    [DataContract]
    public class OfficeSessionData
    {
    }

    [DataContract]
    public class ResolvedModule
    {
    }

    [DataContract]
    public class StandaloneDatabaseConfiguration
    {
    }

}
