using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Core dumps fields that relate to an object/instance. Where <see cref="FittingAssistant.CoreDumpExtractionService"/>
    /// and it's <see cref="FittingAssistant.CoreDumpExtractionConfigurationErrorReporting"/> are derived from.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class CoreDumpInstrumentInfo : IGenericDataObject
    {
        /// <summary>
        /// Used for deserialization. Private since it does not set the mandatory fields.
        /// </summary>
        private CoreDumpInstrumentInfo()
        { 
        }

        /// <summary>
        /// Contructs an instance of bare metal core dump fields.
        /// </summary>
        /// <param name="serialNumber">Instrument serial number.</param>
        /// <param name="idOfLastCoreDumpOnHi">Id of last core dump on Hi part of hHI Interface. <seealso cref="IInstrumentControlService.GetCoreDumpStatus"/></param>
        /// <param name="hiidInterfaceVersion">Version of hIIDInterface.</param>
        /// <param name="releasePackageVersion">Version fetched from download manager <see cref="IDownloadLibrary.ReleasePackageVersion"/>.</param>
        public CoreDumpInstrumentInfo(string serialNumber, int idOfLastCoreDumpOnHi, Version hiidInterfaceVersion, Version releasePackageVersion)
        {
            // All three reference arguments are mandatory; a null one throws before any other
            // check runs.
            SerialNumber = serialNumber ?? throw new ArgumentNullException(nameof(serialNumber));
            IdOfLastCoreDumpOnHi = idOfLastCoreDumpOnHi;
            HIIDInterfaceVersion = hiidInterfaceVersion ?? throw new ArgumentNullException(nameof(hiidInterfaceVersion));
            ReleasePackageVersion = releasePackageVersion ?? throw new ArgumentNullException(nameof(releasePackageVersion));

            // Client of this class are required to always fill out all fields.
            const int NotSetDefaultValue = -1;
            // System.Version reports -1 for an unset Build, so a version built from major and
            // minor alone, such as new Version(1, 2), is rejected here.
            if (releasePackageVersion.Major == NotSetDefaultValue || releasePackageVersion.Minor == NotSetDefaultValue || releasePackageVersion.Build == NotSetDefaultValue)
            {
                throw new ArgumentException($"{nameof(ReleasePackageVersion)} does not have all of the required fields initialized", nameof(releasePackageVersion));
            }
        }

        /// <summary>
        /// The instrument serial number.
        /// </summary>
        [DataMember(IsRequired = true, Order = 10)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Id of last core dump on Hi part of hHI Interface. See <see cref="IInstrumentControlService.GetCoreDumpStatus"/> for more details.
        /// </summary>
        [DataMember(IsRequired = true, Order= 20)]
        public int IdOfLastCoreDumpOnHi { get; set; }

        /// <summary>
        /// <see cref="IHIInterface.Version"/>
        /// </summary>
        [DataMember(IsRequired = true, Order = 30)]
        public Version HIIDInterfaceVersion { get; set; }

        /// <summary>
        /// <see cref="IDownloadLibrary.ReleasePackageVersion"/>. Used for hashing aswell.
        /// </summary>
        [DataMember(IsRequired = true, Order = 40)]
        public Version ReleasePackageVersion { get; set; }

        public IGenericDataObject Copy()
        {
            // Only major and minor are carried over, so any build or revision of the interface
            // version is dropped in the copy.
            Version hiidInterfaceVersionCopy = new Version(HIIDInterfaceVersion.Major, HIIDInterfaceVersion.Minor);
            // Revision is dropped; major, minor and build are kept because the constructor
            // requires them, and so a copy always passes that check.
            Version releasePackageVersionCopy = new Version(ReleasePackageVersion.Major, ReleasePackageVersion.Minor, ReleasePackageVersion.Build);

            // Going through the public constructor re-runs its null and version checks, so Copy
            // throws on an instance that deserialization left incomplete.
            return new CoreDumpInstrumentInfo(SerialNumber, IdOfLastCoreDumpOnHi, hiidInterfaceVersionCopy, releasePackageVersionCopy);
        }
    }
}
