/*
 * Plain data contracts that the office service passes. Each type is marked for the data contract
 * serializer, so only its [DataMember] properties travel; equality and lookups stay local. The
 * types nest. A session's data holds its summary, an audiogram record with a set of audiograms per
 * side, common and per-side DataItem arrays, and a fast view. A client's data holds its summary,
 * and migrator progress holds a report with its error details. Ids are mostly the
 * OfficeIdBase-derived types, but a few contracts carry plain int or string ids. Only the
 * audiogram and measurement-point types define value equality here.
 */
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
        /// <summary>
        /// An id object, not a string: it carries its connection key, so the same Id value on two
        /// connections gives two unequal client ids.
        /// </summary>
        [DataMember]
        public OfficeClientId ClientId { get; set; }

        [DataMember]
        public DateTime BirthDate { get; set; }

        /// <summary>
        /// Serialized as a nested contract, so the client summary carries the whole latest session
        /// summary and not only its id.
        /// </summary>
        [DataMember]
        public OfficeSessionSummary LatestSessionSummary { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string ClientNumber { get; set; }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public bool HasFittingSessions { get; set; }
    }

    /// <summary>
    /// The string payload of one entry, with its type, format version, description and creation
    /// date; OfficeSessionData carries arrays of these as common and per-side data.
    /// </summary>
    [DataContract]
    public class DataItem
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public string Data { get; set; }

        [DataMember]
        public int DataFormatVersion { get; set; }

        [DataMember]
        public DataItemType DataType { get; set; }

        [DataMember]
        public string Description { get; set; }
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

        /// <summary>
        /// Nullable, so a record with no threshold is told apart from a threshold of 0.
        /// </summary>
        [DataMember]
        public double? AudibleContrastThreshold { get; set; }

        [DataMember]
        public bool HasIgnoredAidedMeasurementPoints { get; set; }

        /// <summary>
        /// One OfficeAudiogramSet per side, held under Sideable.
        /// </summary>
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
        /// <summary>
        /// Frequencies and Values are parallel arrays. GetValue finds a frequency's position in
        /// Frequencies and reads Values at the same position. The lookup compares doubles exactly,
        /// and a frequency not in the array gives index -1, so the read throws.
        /// </summary>
        [DataMember]
        public double[] Frequencies { get; set; }

        [DataMember]
        public double[] Values { get; set; }

        /// <summary>
        /// Each tag carries its own Frequency rather than a position in Frequencies.
        /// </summary>
        [DataMember]
        public OfficeMeasurementPointTag[] MeasurementPointTags { get; set; }

        /// <summary>
        /// Value equality: all three arrays must match element by element and in the same order.
        /// </summary>
        public bool Equals(OfficeAudiogram other)
        {
            if (other == null)
            {
                return false;
            }

            // Tags compare through OfficeMeasurementPointTag's own Equals, so two separately built
            // tags with the same fields count as equal.
            return Same(Frequencies, other.Frequencies) && Same(Values, other.Values) && Same(MeasurementPointTags, other.MeasurementPointTags);
        }

        /// <summary>
        /// Routes object equality to the typed Equals; an object that is not an audiogram becomes
        /// null there and gives false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as OfficeAudiogram);

        /// <summary>
        /// Hashes only the array lengths, with null counted as 0. Equal audiograms always have
        /// equal lengths, so the hash agrees with Equals. Any audiograms with the same lengths
        /// share a hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Frequencies?.Length ?? 0, Values?.Length ?? 0);

        // The value stored at one of the audiogram's frequencies (179's AudiogramDataProvider reads it for the frequencies it holds)
        public double GetValue(double frequency) => Values[Array.IndexOf(Frequencies, frequency)];

        private static bool Same<T>(T[] one, T[] other)
        {
            // A null array counts as empty, so an audiogram with null Values equals one whose
            // Values is an empty array.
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

        /// <summary>
        /// Equal when both frequency and measurement tag match; the frequency goes through
        /// double.Equals, which compares exactly.
        /// </summary>
        public bool Equals(OfficeMeasurementPointTag other) => other != null && Frequency.Equals(other.Frequency) && MeasurementTag == other.MeasurementTag;

        public override bool Equals(object obj) => Equals(obj as OfficeMeasurementPointTag);

        /// <summary>
        /// Hashed from the same two fields that Equals reads, so equal tags hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Frequency, MeasurementTag);
    }

    [DataContract]
    public class OfficeCapabilities
    {
        [DataMember]
        public bool CanProcessFastViews { get; set; }

        /// <summary>
        /// Nullable: a missing size differs from a size of 0.
        /// </summary>
        [DataMember]
        public int? MaxFastViewSize { get; set; }

        [DataMember]
        public bool CanChangeActiveClient { get; set; }

        [DataMember]
        public bool CanChangeClientData { get; set; }

        [DataMember]
        public bool CanRemoveSessions { get; set; }
    }

    /// <summary>
    /// The full client record: the summary plus contact, insurance and free-text fields, with its
    /// own creation and modification dates.
    /// </summary>
    [DataContract]
    public class OfficeClientData
    {
        [DataMember]
        public OfficeClientSummary Summary { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public DateTime ModificationDate { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Address1 { get; set; }

        [DataMember]
        public string Address2 { get; set; }

        [DataMember]
        public string Address3 { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string ZipCode { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string HomePhone { get; set; }

        [DataMember]
        public string CellPhone { get; set; }

        [DataMember]
        public string WorkPhone { get; set; }

        [DataMember]
        public string Fax { get; set; }

        /// <summary>
        /// Gender travels as a bare int; no enum is attached to it here.
        /// </summary>
        [DataMember]
        public int Gender { get; set; }

        [DataMember]
        public string SocialSecurity { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Referral { get; set; }

        [DataMember]
        public string Physician { get; set; }

        [DataMember]
        public string Insurance1 { get; set; }

        [DataMember]
        public string Insurance1Number { get; set; }

        [DataMember]
        public string Insurance2 { get; set; }

        [DataMember]
        public string Insurance2Number { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public string Data { get; set; }
    }

    /// <summary>
    /// The client count and active client of one connection's client store, keyed by that
    /// connection's OfficeConnectionKey.
    /// </summary>
    [DataContract]
    public class OfficeClientRepositorySummary
    {
        [DataMember]
        public OfficeConnectionKey ConnectionKey { get; set; }

        [DataMember]
        public int NumberOfClients { get; set; }

        [DataMember]
        public bool HasActiveClient { get; set; }

        /// <summary>
        /// HasActiveClient and ActiveClientId are separate members, and nothing in this contract
        /// keeps them in step.
        /// </summary>
        [DataMember]
        public OfficeClientId ActiveClientId { get; set; }
    }

    /// <summary>
    /// The session count and active session of one client; as in the repository summary, the flag
    /// and the id are set independently.
    /// </summary>
    [DataContract]
    public class OfficeClientSessionSummary
    {
        [DataMember]
        public OfficeClientId ClientId { get; set; }

        [DataMember]
        public int NumberOfSessions { get; set; }

        [DataMember]
        public bool HasActiveSession { get; set; }

        [DataMember]
        public OfficeSessionId ActiveSessionId { get; set; }
    }

    [DataContract]
    public partial class OfficeConfiguration
    {
    }

    [DataContract]
    public class OfficeConnectionParameters
    {
        [DataMember]
        public OfficeId Provider { get; set; }

        [DataMember]
        public string ApplicationGuid { get; set; }

        [DataMember]
        public string ConnectionString { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public int ModuleId { get; set; }
    }

    [DataContract]
    public class OfficeDeviceSummary
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// One activity entry. Unlike most contracts here, it holds the client and user as plain int
    /// ids.
    /// </summary>
    [DataContract]
    public class OfficeHipaaActivityLog
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

        [DataMember]
        public string ClientNumber { get; set; }

        [DataMember]
        public string WindowsUserName { get; set; }

        [DataMember]
        public int ClientId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public OfficeHipaaActivityType ActivityType { get; set; }

        /// <summary>
        /// The activity as the office logged it, kept for entries whose text names no known type.
        /// </summary>
        [DataMember]
        public string BackwardCompatibleActivityType { get; set; }
    }

    /// <summary>
    /// The progress of one migration run, identified by its OfficeMigratorId. The counts and the
    /// percentage are plain values set by the sender; nothing here derives one from another.
    /// </summary>
    [DataContract]
    public class OfficeMigratorInfo
    {
        [DataMember]
        public OfficeMigratorId MigratorId { get; set; }

        [DataMember]
        public int ClientsTotalToMigrate { get; set; }

        [DataMember]
        public int ClientsLeftToMigrate { get; set; }

        [DataMember]
        public int ClientsSuccessfullyMigrated { get; set; }

        [DataMember]
        public int ClientsMigrationFailed { get; set; }

        [DataMember]
        public int PercentMigrated { get; set; }

        /// <summary>
        /// The report of the client just migrated; null on progress events without one.
        /// </summary>
        [DataMember]
        public OfficeMigratorReport OfficeMigratorReport { get; set; }
    }

    /// <summary>
    /// Which source client became which destination client, with one OfficeMigratorErrorDetails
    /// entry per error hit on the way.
    /// </summary>
    [DataContract]
    public class OfficeMigratorReport
    {
        [DataMember]
        public OfficeClientId SourceClientId { get; set; }

        [DataMember]
        public OfficeClientId DestinationClientId { get; set; }

        [DataMember]
        public OfficeMigratorErrorDetails[] ErrorDetails { get; set; }
    }

    [DataContract]
    public class OfficeModuleDescriptor
    {
        [DataMember]
        public string ModuleName { get; set; }

        /// <summary>
        /// ModuleId is a string here, while other contracts hold the module as an int.
        /// </summary>
        [DataMember]
        public string ModuleId { get; set; }
    }

    [DataContract]
    public class OfficeRemData
    {
        /// <summary>
        /// One OfficeRealEarMeasurement per side.
        /// </summary>
        [DataMember]
        public Sideable<OfficeRealEarMeasurement> MeasurementData { get; set; }
    }

    [DataContract]
    public class OfficeServerMachineSummary
    {
        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    /// Everything for one session: CommonData is a single array that is not split by side, and Data
    /// holds each side's own items.
    /// </summary>
    [DataContract]
    public class OfficeSessionData
    {
        [DataMember]
        public OfficeSessionSummary Summary { get; set; }

        [DataMember]
        public OfficeAudiogramData AudiogramData { get; set; }

        [DataMember]
        public DataItem[] CommonData { get; set; }

        [DataMember]
        public Sideable<DataItem[]> Data { get; set; }

        [DataMember]
        public OfficeFastViewData FastView { get; set; }
    }

    [DataContract]
    public class ResolvedModule
    {
        /// <summary>
        /// The office module resolved for the IMC module id, and whether the office has it (read by the
        /// bootstrapper's OfficeToRemAdapter).
        /// </summary>
        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public bool Exists { get; set; }
    }

    /// <summary>
    /// Where the standalone database file lives.
    /// </summary>
    [DataContract]
    public partial class StandaloneDatabaseConfiguration
    {
        [DataMember]
        public string SqliteDatabasePath { get; set; }
    }

    /// <summary>
    /// A fast view (a printable picture of the session) in the office's format.
    /// </summary>
    [DataContract]
    public class OfficeFastViewData
    {
        /// <summary>
        /// Raw bytes whose format the Format member names.
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }

        [DataMember]
        public OfficeFastViewFormat Format { get; set; }
    }

    /// <summary>
    /// One side's real-ear measurement of the office: RECD and REUR curves with their date and module.
    /// </summary>
    [DataContract]
    public class OfficeRealEarMeasurement
    {
        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public int ModuleId { get; set; }

        /// <summary>
        /// RECD and REUR travel as Spectrum values, one measurement per side under OfficeRemData.
        /// </summary>
        [DataMember]
        public Spectrum RECD { get; set; }

        [DataMember]
        public Spectrum REUR { get; set; }
    }
}
