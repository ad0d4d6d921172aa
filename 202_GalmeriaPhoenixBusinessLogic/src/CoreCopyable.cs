/*
 * Four serializable data classes describe a printed speech-mapping result, technical data such as
 * battery replacement history and connected serial numbers, and a worksheet with its list of
 * needs. The attributes mark each class and member for data-contract serialization and for the
 * data dictionary. Each class has a Copy method that builds a new instance, so the copy can be
 * changed without touching the source. Nested arrays and lists are copied element by element,
 * either through each element's own Copy or into a new collection. Strings, enums, booleans and
 * dates are assigned directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
// using Galmeria.Phoenix.System.DataProcessing;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// The class-level attributes mark the type for session serialization and data-dictionary
    /// tagging. The member order values below run in steps of ten, leaving room to insert members
    /// between existing ones.
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionary
    (
        Type = DataDictionaryPurpose.Data,
        DataSensitivity = Sensitivity.Yellow,
        Service = Service.Godzilla,
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data"
    )]
    public class SpeechmappingPrintData
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsManualTrimmingDone { get; set; }
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public string MeasurementSystem { get; set; }
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public ResponseType GraphResponseType { get; set; }
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Rationale { get; set; }
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Program { get; set; }
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public AutoFitRemFeature[] AutoFitRemFeatures { get; set; }

        // Informative fields from HI -------------------------------------	

        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "20.2")]
        public string SerialNumber { get; set; }
        /// <summary>
        /// ReceiverSerialNumber has a later ValidFrom than its neighbours, as do WireLength,
        /// IsSmartSpeakerModuleSupported and IsDemoFlexInstrument.
        /// </summary>
        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "24.1")]
        public string ReceiverSerialNumber { get; set; }
        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "20.2")]
        public string FamilyName { get; set; }
        [DataMember(Order = 100)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Style { get; set; }
        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom = "20.2")]
        public string FittingLevel { get; set; }
        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom = "20.2")]
        public string BatterySize { get; set; }

        // Measurements ------------------------------------

		[DataMember(Order = 130)]
		[DataDictionary(ValidFrom = "20.2")]
        public AutoFitSpectrum[] AidedMeasurements { get; set; }
		[DataMember(Order = 140)]
		[DataDictionary(ValidFrom = "20.2")]
        public StimuliType AidedSignalType { get; set; }
		[DataMember(Order = 150)]
		[DataDictionary(ValidFrom = "20.2")]
        public DateTime? AidedMeasurementDate { get; set; }

        [DataMember(Order = 160)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool ToRemove { get; set; }
        [DataMember(Order = 170)]
        [DataDictionary(ValidFrom = "20.2")]
        public AutoFitRationale AutoFitRationale { get; set; }

        [DataMember(Order = 180)]
        [DataDictionary(ValidFrom = "20.2")]
        public StringProperty[] AcousticOptions { get; set; }
        /// <summary>
        /// The initializer runs only when the object is built through its constructor, so a new
        /// instance starts with WireLength.Inapplicable rather than the enum's zero value.
        /// </summary>
        [DataMember(Order = 190)]
        [DataDictionary(ValidFrom = "24.1")]
        public WireLength WireLength { get; set; } = WireLength.Inapplicable;
        [DataMember(Order = 200)]
        [DataDictionary(ValidFrom = "24.1")]
        public bool IsSmartSpeakerModuleSupported { get; set; }
        [DataMember(Order = 210)]
        [DataDictionary(ValidFrom = "20.2")]
        public bool IsCustom { get; set; }

        [DataMember(Order = 220)]
        [DataDictionary(ValidFrom = "20.2")]
        public SiiMeasurement[] SiiMeasurements { get; set; }

        [DataMember(Order = 230)]
        [DataDictionary(ValidFrom = "20.2")]
        public NoiseSuppressionVariant SupportedNoiseSuppression{ get; set; }
        /// <summary>
        /// This member has no Order. Under data-contract rules, members without an Order are
        /// written before all ordered members, so it does not come last in the serialized form even
        /// though it is declared last.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "24.1")]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        /// Copy must be kept in step with the properties: a property left out of the initializer
        /// below is silently reset to its default in the copy.
        /// </summary>
        public SpeechmappingPrintData Copy()
        {
            // The three typed arrays are replaced with new arrays whose elements come from each
            // element's Copy, and a null array stays null. Every element must be non-null, because
            // Copy is called on each one without a check. AcousticOptions uses the same pattern
            // with a cast to StringProperty, so any element copy that is not a StringProperty
            // throws InvalidCastException. The cast is needed because Copy on an element is not
            // typed as StringProperty.
            return new SpeechmappingPrintData
            {
                GraphResponseType = GraphResponseType,
                Rationale = Rationale,
                Program = Program,
                IsManualTrimmingDone = IsManualTrimmingDone,
                MeasurementSystem = MeasurementSystem,
                AidedSignalType = AidedSignalType,
                AutoFitRemFeatures = AutoFitRemFeatures == null ? null : AutoFitRemFeatures.Select(x=>x.Copy()).ToArray(),
                AidedMeasurements = AidedMeasurements == null ? null : AidedMeasurements.Select(x => x.Copy()).ToArray(),
                SiiMeasurements = SiiMeasurements == null ? null : SiiMeasurements.Select(x => x.Copy()).ToArray(),
                SerialNumber = SerialNumber,
                ReceiverSerialNumber = ReceiverSerialNumber,
                FamilyName = FamilyName,
                Style = Style,
                FittingLevel = FittingLevel,
                BatterySize = BatterySize,
                AidedMeasurementDate = AidedMeasurementDate,
                ToRemove = ToRemove,
                AutoFitRationale = AutoFitRationale?.Copy(),
                AcousticOptions = AcousticOptions?.Select(x=>(StringProperty)x.Copy()).ToArray(),
                WireLength = WireLength,
                IsSmartSpeakerModuleSupported = IsSmartSpeakerModuleSupported,
                IsCustom = IsCustom,
                SupportedNoiseSuppression = SupportedNoiseSuppression,
                IsDemoFlexInstrument=IsDemoFlexInstrument
            };
        }
    }

    /// <summary>
    /// TechnicalData follows the same serialization marking as the print data, with ordered
    /// members.
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionary
    (
        Type = DataDictionaryPurpose.Data,
        DataSensitivity = Sensitivity.Yellow,
        Service = Service.Godzilla,
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data"
    )]
    public class TechnicalData
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public BatteryReplacement[] BatteryReplacementHistory { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "24.1")]
        public Sideable<string> LastConnectedSerialNumbers { get; set; }
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "24.1")]
        public List<string> SerialNumbersOfCountedDemoHIs { get; set; }

        /// <summary>
        /// The copy starts empty, and each of the three members is filled only when the source has
        /// one, so null members stay null in the result.
        /// </summary>
        public TechnicalData Copy()
        {
            var ret = new TechnicalData();

            if (BatteryReplacementHistory != null)
            {
                // The new array has the same length as the source, so positions line up one to one
                // with the original entries.
                ret.BatteryReplacementHistory = new BatteryReplacement[BatteryReplacementHistory.Length];
                for (int i = 0; i < BatteryReplacementHistory.Length; i++)
                {
                    // The null-conditional call means a null entry stays null in the copy instead
                    // of throwing. For example, a history of { a, null, b } becomes { copy of a,
                    // null, copy of b }.
                    ret.BatteryReplacementHistory[i] = BatteryReplacementHistory[i]?.Copy();
                }
            }
            // The serial numbers are copied through CopySideable, and a null source leaves the
            // copy null.
            ret.LastConnectedSerialNumbers = LastConnectedSerialNumbers?.CopySideable();
            if (SerialNumbersOfCountedDemoHIs!=null)
            {
                 // The List constructor gives the copy its own list, so adding or removing serial
                 // numbers on either side does not affect the other. The string entries themselves
                 // are shared, which is harmless because strings cannot change.
                 ret.SerialNumbersOfCountedDemoHIs = new List<string>(SerialNumbersOfCountedDemoHIs);
            }
            return ret;
        }
    }

    /// <summary>
    /// Worksheet is tagged Green, a different sensitivity from the two classes above.
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionary
    (
        Type = DataDictionaryPurpose.Data,
        DataSensitivity = Sensitivity.Green,
        Service = Service.Godzilla
    )]
    public class Worksheet
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public String Role { get; set; }
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public String Notes { get; set; }
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public DateTime Established { get; set; }
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public DateTime Assessed { get; set; }
        /// <summary>
        /// AssessedSpecified is serialized as its own member next to Assessed. Copy carries both
        /// values over together.
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public Boolean AssessedSpecified { get; set; }
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public WorksheetNeed[] Needs { get; set; }

        /// <summary>
        /// The scalar members are assigned first, and only Needs needs element-wise work.
        /// </summary>
        public Worksheet Copy()
        {
            Worksheet result = new Worksheet();
            result.Established = this.Established;
            result.Assessed = this.Assessed;
            result.AssessedSpecified = this.AssessedSpecified;
            result.Role = this.Role;
            result.Notes = this.Notes;
            if (this.Needs != null)
            {
                if (this.Needs.Rank == 1)
                {
                    // The result array is allocated at full length before the loop, so every slot
                    // exists even when some source entries are null.
                    result.Needs = new WorksheetNeed[this.Needs.Length];

                    for (int i = 0; i < this.Needs.Length; i++)
                    {
                        // A null entry is skipped and keeps the array's default of null. SetValue
                        // at index i stores the element's copy in the same slot as the source, so
                        // a needs list of { n0, null, n2 } copies to { copy of n0, null, copy of
                        // n2 }.
                        if (this.Needs[i] != null) result.Needs.SetValue(this.Needs[i].Copy(), i);
                    }
                }
                else
                {
                    throw new System.NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
                }
            }
            return result;
        }
    }

    [DataContract, SessionDataContract]
    [DataDictionary
    (
        Type = DataDictionaryPurpose.Data,
        DataSensitivity = Sensitivity.Green,
        Service = Service.Godzilla
    )]
    public class WorksheetNeed
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public Int32 Index { get; set; }
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public String Description { get; set; }
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public Int32 Priority { get; set; }
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public Int32 Category { get; set; }
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public Int32 Change { get; set; }
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public Int32 Ability { get; set; }

        /// <summary>
        /// All members are value types or strings, so this member-by-member copy shares nothing
        /// mutable with the source. Worksheet.Copy relies on it to copy each need.
        /// </summary>
        public WorksheetNeed Copy()
        {
            return new WorksheetNeed
            {
                Index = this.Index,
                Priority = this.Priority,
                Category = this.Category,
                Change = this.Change,
                Ability = this.Ability,
                Description = this.Description
            };
        }
    }
}
