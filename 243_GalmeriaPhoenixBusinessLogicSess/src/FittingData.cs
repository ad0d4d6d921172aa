/*
 * Defines the persisted record for a single fitting, stamped with class version 1.0 in its
 * constructor. It carries a string guid that is fixed at construction, plus a side, unit
 * registrations, a fitting id, blocked-gains data and optional end-user settings.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.TechnicalSupervision;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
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
    public class FittingData : PersistentData
    {
        /// <summary>
        /// The field is readonly and is serialized at Order 20, while the get-only Guid property
        /// exposing it is serialized at Order 10.
        /// </summary>
        [DataMember(Order = 20)]
        private readonly string guid;

        [DataMember(Order = 10)]
        public string Guid 
        {
            get { return guid; }
        }

        [DataMember(Order = 30)]
        public StrictSide Side { get; set; }

        [DataMember(Order = 40)]
        public ProdRegsUnit[] BinauralUnits { get; set; }

        [DataMember(Order = 50)]
        public HIProdRegs HiProdRegs { get; set; }

        [DataMember(Order = 60)]
        public System.Guid FittingId { get; set; }

        [DataMember(Order = 70)]
        public GainsBlockedData GainsBlockedData { get; set; }

        /// <summary>
        /// IsRequired = false lets the serializer read data that has no EndUserSettings element.
        /// </summary>
        [DataMember(Order = 80, IsRequired = false)]
        public DictionaryProperty EndUserSettings { get; set; }

        private const int MajorVersion = 1;
        private const int MinorVersion = 0;

        /// <summary>
        /// An instance built without an argument carries the string "invalid" as its guid instead
        /// of null.
        /// </summary>
        public FittingData() : this("invalid")
        {
        }

        public FittingData(string guid)
        {
            this.guid = guid;
            ClassVersion = new PersistentDataVersion { MajorVersion = MajorVersion, MinorVersion = MinorVersion };
        }

        /// <summary>
        /// Returns a new version object on each call, with the same 1.0 that the constructor
        /// stamps.
        /// </summary>
        public static PersistentDataVersion LatestPersistentDataVersion()
        {
            return new PersistentDataVersion { MajorVersion = MajorVersion, MinorVersion = MinorVersion };
        }
    }
}
