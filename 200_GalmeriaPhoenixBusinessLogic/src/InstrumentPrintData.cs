using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Data class containing the instrument print information
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Event", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class InstrumentPrintData
    {
        /// <summary>
        /// Serial number of the instrument
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// True if the instrument supports a Smart Speaker module (Tinnitus).
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionaryAttribute(ValidFrom = "24.1")]
        public bool IsSmartSpeakerModuleSupported { get; set; }

        /// <summary>
        /// Serial number of the instrument receiver module.
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionaryAttribute(ValidFrom = "24.1")]
        public string ReceiverSerialNumber { get; set; }

        /// <summary>
        /// Battery size
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string BatterySize { get; set; }

        /// <summary>
        /// Wire length
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionaryAttribute(ValidFrom = "24.1")]
        public WireLength WireLength { get; set; } = WireLength.NotAvailable;

        /// <summary>
        /// Fitting software rationale
        /// </summary>
        [DataMember(Order = 60)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string FittingSoftwareRationale { get; set; }

        /// <summary>
        /// Style
        /// </summary>
        [DataMember(Order = 70)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string Style { get; set; }

        /// <summary>
        /// Fitting level
        /// </summary>
        [DataMember(Order = 80)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string FittingLevel { get; set; }

        /// <summary>
        /// Family of HW, Sliter, Duono, Agatha...
        /// </summary>
        [DataMember(Order = 90)]
        [DataDictionaryAttribute(ValidFrom = "20.2", Comment = "Name of HI HW family")]
        public string FamilyName { get; set; }

        /// <summary>
        /// Program template name if used
        /// </summary>
        [DataMember(Order = 100)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string ProgramTemplateName { get; set; }

        /// <summary>
        /// Custom code
        /// </summary>
        [DataMember(Order = 110)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public bool IsCustom { get; set; }

        /// <summary>
        /// Supported noise suppression variant of the instrument. False if NC not supported
        /// </summary>
        [DataMember(Order = 120)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public NoiseSuppressionVariant SupportedNoiseSuppression { get; set; }

        /// <summary>
        /// True when DemoFlexInstrument is used for fitting i.e, started from Settings menu with a code
        /// </summary>
        [DataMember]
        [DataDictionaryAttribute(ValidFrom = "24.1")]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        ///  Make a deep copy of the object
        /// </summary>
        public InstrumentPrintData Copy()
        {
            // Every data member is listed by hand. A newly added property is left at its default
            // unless it is added here as well. WireLength would then fall back to NotAvailable.
            return new InstrumentPrintData()
            {
                SerialNumber = this.SerialNumber,
                IsSmartSpeakerModuleSupported = this.IsSmartSpeakerModuleSupported,
                ReceiverSerialNumber = this.ReceiverSerialNumber,
                BatterySize = this.BatterySize,
                WireLength = this.WireLength,
                FittingSoftwareRationale = this.FittingSoftwareRationale,
                Style = this.Style,
                FittingLevel = this.FittingLevel,
                FamilyName = this.FamilyName,
                ProgramTemplateName = this.ProgramTemplateName,
                IsCustom = this.IsCustom,
                SupportedNoiseSuppression = this.SupportedNoiseSuppression,
                IsDemoFlexInstrument = this.IsDemoFlexInstrument,
            };
        }
    }
}
