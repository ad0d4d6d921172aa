/*
 * Holds the instrument logging data that is persisted through data contract and XML serialization:
 * the memory sessions and the release package version string, each kept per side. The XmlInclude
 * attributes list the concrete types the XML serializer must know. The constructor stamps the
 * class version from the two constants. Before saving, SetReleasePackageVersion reads each side's
 * version from its instrument and stores it as text. After loading, ParseReleasePackageVersion
 * turns that text back into a Version property on the same instrument. Both methods expect
 * MemorySessions to be assigned, and ParseReleasePackageVersion also expects ReleasePackageVersion
 * to be non-null.
 */
using Galmeria.Phoenix.Composition;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// Class to persist instrument logging data
    /// </summary>
    [DataContract]
    [XmlInclude(typeof(ClientProfile))]
    [XmlInclude(typeof(FittingData))]
    [XmlInclude(typeof(SelectionData))]
    [XmlInclude(typeof(RemoteControl))]

    [XmlInclude(typeof(StringProperty))]
    [XmlInclude(typeof(VersionProperty))]
    [XmlInclude(typeof(BooleanProperty))]
    [XmlInclude(typeof(IntProperty))]
    [XmlInclude(typeof(DoubleProperty))]
    [XmlInclude(typeof(DateTimeProperty))]
    [XmlInclude(typeof(MatrixDoubleProperty))]
    [XmlInclude(typeof(MatrixIntProperty))]
    [XmlInclude(typeof(SpectrumProperty))]
    [XmlInclude(typeof(VectorIntProperty))]
    [XmlInclude(typeof(UIntProperty))]
    [XmlInclude(typeof(VectorDoubleProperty))]
    [XmlInclude(typeof(VectorStringProperty))]
    public class InstrumentLoggingData : PersistentData
    {
        /// <summary>
        /// Needs to changed when parsing logic in <see cref="LoggingService.HistoryFileParser"/>
        /// has changed.
        /// See: <seealso cref="LoggingService.HistoryFileParser.MajorVersionSupported"/>
        /// </summary>
        internal const int MajorVersion = 4;
        /// <summary>
        /// Needs to changed when parsing logic in <see cref="LoggingService.HistoryFileParser"/>
        /// has changed.
        /// See: <seealso cref="LoggingService.HistoryFileParser.MinorVersionSupported"/>
        /// </summary>
        internal const int MinorVersion = 0;
        public InstrumentLoggingData()
        {
            // Stamps 4.0 into the persisted data so a reader can tell which parsing logic the data
            // was written for.
            ClassVersion = new PersistentDataVersion
            {
                MajorVersion = MajorVersion,
                MinorVersion = MinorVersion,
            };
        }
        /// <summary>
        /// Memory sessions associated with the current helpdesk ticket
        /// </summary>
        [DataMember(Order = 10)]
        public Sideable<MemorySession> MemorySessions { get; set; } = null!;

        /// <summary>
        /// Release package version string
        /// </summary>
        [DataMember(Order = 20)]
        public Sideable<string>? ReleasePackageVersion { get; set; }

        public void SetReleasePackageVersion()
        {
            // A fresh container replaces any earlier one, so a side whose version is now
            // unavailable keeps no stale value.
            this.ReleasePackageVersion = new Sideable<string>();
            foreach (StrictSide memorySide in this.MemorySessions.StrictSides())
            {

                var version = this.MemorySessions.Value(memorySide).InstrumentId.ReleasePackageVersionFull();
                // A side with no version is left unassigned, so HasSide reports false for it
                // later.
                if (version != null)
                {
                    this.ReleasePackageVersion.Assign(memorySide, version.ToString());
                }
            }
        }

        public void ParseReleasePackageVersion()
        {
            // Sides skipped when the version was set are filtered out here, so only assigned sides
            // are parsed.
            foreach (StrictSide memorySide in this.MemorySessions.StrictSides().Where(memorySide => ReleasePackageVersion!.HasSide(memorySide)))
            {
                var version = new VersionProperty(nameof(ReleasePackageVersion), System.Version.Parse(ReleasePackageVersion!.Value(memorySide)!));
                this.MemorySessions.Value(memorySide).InstrumentId.SetProperty(version);
            }
        }
    }
}
