using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Same as for <see cref="DetectedInstrument"/> but used when the instrument is of type CBO (i.e. not supercore) instrument (Jump3, later to be Jump4)
    /// </summary>
    [DataContract]
    public class DetectedFusionJump3Instrument : DetectedInstrumentBase
    {
        /// <summary>
        /// Manufacturer Id (10 bit) is obtained from InfoMemory and presents the company, which produced the instrument.
        /// </summary>
        [DataMember]
        public uint ManufacturerId { get; set; }

        /// <summary>
        /// FamilyIdB1 (14 bit) is part of the FamilyId space which is divided between Phoenix and NOAHlink product chains.
        /// The Phoenix part of the FamilyIdB1 space is constructed of three parts:
        /// part A - 7 bits is a continuous range of SupplierIds.
        /// The SupplierId should present the manufacturer company producing hearing devices based on it.
        /// part B - 1 bit is set to 0.
        /// part C - 6 bits which are used to distinguish between Supplier ranges for a different purpose.
        /// In the Phoenix product chain part A - 7 bits are used to determine if instrument is:
        /// Danish
        /// American
        /// </summary>
        [DataMember]
        public uint FamilyIdB1 { get; set; }

        /// <summary>
        /// FamilyIdB0 (20 bit) is the second part of the FamilyId.
        /// The following examples can describe this part:
        /// Paradise: Base=0x1 lower=0x10 upper=0x4F
        /// Muscedere: Base=0x1 lower=0x50 upper=0x5F
        /// Angkor: Base=0x1 lower=0x60 upper=0xFF
        /// Divina: Base=0x1 lower=0x100 upper=0x7FF
        /// Piccadilly: Base=0x1 lower=0xD00 upper=0xEFF
        /// Fusion2 and Quadro: Base=0x1 lower=0xF00(229) upper=0xFFF(xxx)
        /// </summary>
        [DataMember]
        public uint FamilyIdB0 { get; set; }

        /// <summary>
        /// Style Id (9 bit) presents the repository style id.
        /// </summary>
        [DataMember]
        public uint StyleId { get; set; }

        /// <summary>
        /// Not known - not observed to be different from 0
        /// </summary>
        [DataMember]
        public uint Options { get; set; }

        /// <summary>
        /// It presents the product information of the instrument.
        /// All old supplier instruments has the SideInclusive parameter set and can contain two chips (left and right).
        /// 
        /// Left - 1
        /// Right - 2
        /// </summary>
        [DataMember]
        public uint Side { get; set; }

        /// <summary>
        /// Hex representation of firmware compiled version
        /// </summary>
        [DataMember]
        public uint CoreVersion { get; set; }

        /// <summary>
        /// Hex representation of firmware build number
        /// </summary>
        [DataMember]
        public uint CoreRevision { get; set; }

        /// <summary>
        /// Binary representation of firmware build id
        /// </summary>
        [DataMember]
        public string CoreReference { get; set; }

        /// <summary>
        /// Name of build
        /// </summary>
        [DataMember]
        public string CoreTarget { get; set; }

        /// <summary>
        /// Serial number against instrument distributor side
        /// </summary>
        [DataMember]
        public uint Serial { get; set; }

        /// <summary>
        /// Country of manufacturing
        /// </summary>
        [DataMember]
        public uint CountryOfManufacturing { get; set; }

        /// <summary>
        /// Used to determine year of manufacturing
        /// </summary>
        [DataMember]
        public uint YearOfManufacturing { get; set; }

        /// <summary>
        /// Serial number against instrument manufacturing site
        /// </summary>
        [DataMember]
        public string Chip { get; set; }
    }
}
