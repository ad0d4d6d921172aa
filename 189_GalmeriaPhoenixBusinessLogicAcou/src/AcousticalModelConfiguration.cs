// Own code: the acoustical model configuration the transformation's files read (the document classes, their
// provider collection and the serializer), written from their callers. The document is the component configuration
// document "AcousticalTransformation"/"AcousticalModel", read with XmlSerializer (element names = member names).
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Root of the "AcousticalModel" document; each property below maps to a child element of the
    /// same name unless an attribute says otherwise.
    /// </summary>
    [XmlRoot("AcousticalModel")]
    public class AcousticalModel
    {
        /// <summary>
        /// The selection element; when it is missing, this property stays null.
        /// </summary>
        public ConcreteAcousticalModelSelection ConcreteAcousticalModelSelection { get; set; }

        /// <summary>
        /// XmlElement on the array means repeated ConcreteAcousticalModel elements sit directly
        /// under the root, with no wrapping element.
        /// </summary>
        [XmlElement("ConcreteAcousticalModel")]
        public ConcreteAcousticalModel[] ConcreteAcousticalModel { get; set; } = Array.Empty<ConcreteAcousticalModel>();
    }

    public class ConcreteAcousticalModelSelection
    {
        /// <summary>
        /// Read from an InstrumentFilters element that holds InstrumentFilter children.
        /// </summary>
        [XmlArrayItem("InstrumentFilter")]
        public ConcreteAcousticalModelInstrumentFilter[] InstrumentFilters { get; set; } = Array.Empty<ConcreteAcousticalModelInstrumentFilter>();
    }

    /// <summary>
    /// Product models matching the pattern use the named concrete model.
    /// </summary>
    public class ConcreteAcousticalModelInstrumentFilter
    {
        /// <summary>
        /// Read as XML attributes, not as child elements.
        /// </summary>
        [XmlAttribute]
        public string ProductModelPattern { get; set; }

        [XmlAttribute]
        public string ConcreteModelName { get; set; }
    }

    public class ConcreteAcousticalModel
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string SimulationEnvironmentType { get; set; }

        /// <summary>
        /// Kept as the text written in the document.
        /// </summary>
        [XmlAttribute]
        public string ClosedVent { get; set; }

        /// <summary>
        /// Repeated InputGain elements directly inside the concrete model.
        /// </summary>
        [XmlElement("InputGain")]
        public InputGain[] InputGain { get; set; } = Array.Empty<InputGain>();

        /// <summary>
        /// These are child elements; a missing element leaves its property null.
        /// </summary>
        public TransferFunctionProviders TransferFunctionProviders { get; set; }

        public TransferFunctionSum SimpleInputGain { get; set; }

        public TransferFunctionSum OutputGain { get; set; }

        public TransferFunctionSum UnaidedGain { get; set; }

        public TransferFunctionSum VentGain { get; set; }

        public TransferFunctionSum HearingLossConversion { get; set; }

        public VentHiPathCombinator VentHiPathCombinator { get; set; }
    }

    public class InputGain
    {
        /// <summary>
        /// Parsed as xs:boolean, so the value is "true", "false", "1" or "0".
        /// </summary>
        [XmlAttribute]
        public bool PositionDependent { get; set; }

        [XmlAttribute]
        public string MicPosition { get; set; }

        [XmlAttribute]
        public string FreeFieldAngle { get; set; }

        public TransferFunctionXmlConfig TransferFunction { get; set; }
    }

    /// <summary>
    /// Transfer functions summed into one gain; Sign "neg" subtracts one. An empty element is the empty sum (0 dB).
    /// </summary>
    public class TransferFunctionSum
    {
        /// <summary>
        /// XmlSerializer adds the repeated TransferFunction children to this list; with none, the
        /// list stays empty.
        /// </summary>
        [XmlElement("TransferFunction")]
        public List<TransferFunctionXmlConfig> TransferFunction { get; set; } = new List<TransferFunctionXmlConfig>();
    }

    public class VentHiPathCombinator
    {
        [XmlAttribute]
        public string Combinator { get; set; }
    }

    public class TransferFunctionXmlConfig
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Sign { get; set; }

        public TransferFunctionSource Source { get; set; }
    }

    public class TransferFunctionSource
    {
        [XmlAttribute]
        public string Data { get; set; }
    }

    /// <summary>
    /// A constant with its selection gates, each given as a repeated SelectionGate element.
    /// </summary>
    public class Constant
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlElement("SelectionGate")]
        public SelectionGateXmlConfig[] SelectionGate { get; set; } = Array.Empty<SelectionGateXmlConfig>();
    }

    public class SelectionGateXmlConfig
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string ValueType { get; set; }
    }

    /// <summary>
    /// Each provider is its own child element, and any of them may be absent.
    /// </summary>
    public class TransferFunctionProviders
    {
        public TransferFunctionSum ClinicalPatientTransferFunctionProvider { get; set; }

        public ConstantTransferFunctionProviderConfig ConstantTransferFunctionProvider { get; set; }

        public TransferFunctionSum VentTransferFunctionProvider { get; set; }
    }

    public class ConstantTransferFunctionProviderConfig
    {
        [XmlElement("Constant")]
        public Constant[] Constant { get; set; } = Array.Empty<Constant>();
    }

    /// <summary>
    /// The providers a concrete model configures, by provider type name.
    /// </summary>
    public class TransferFunctionProviderCollection
    {
        /// <summary>
        /// A null providers argument leaves all three providers null.
        /// </summary>
        public TransferFunctionProviderCollection(TransferFunctionProviders providers)
        {
            ClinicalPatientTransferFunctionProvider = providers?.ClinicalPatientTransferFunctionProvider;
            ConstantTransferFunctionProvider = providers?.ConstantTransferFunctionProvider;
            VentTransferFunctionProvider = providers?.VentTransferFunctionProvider;
        }

        public TransferFunctionSum ClinicalPatientTransferFunctionProvider { get; }

        public ConstantTransferFunctionProviderConfig ConstantTransferFunctionProvider { get; }

        public TransferFunctionSum VentTransferFunctionProvider { get; }

        /// <summary>
        /// Names are compared case-sensitively with the property names:
        /// "VentTransferFunctionProvider" tests that provider, while an unknown name such as
        /// "Other" counts as null and returns true.
        /// </summary>
        public bool IsProviderNull(string providerName) => providerName switch
        {
            nameof(ClinicalPatientTransferFunctionProvider) => ClinicalPatientTransferFunctionProvider == null,
            nameof(ConstantTransferFunctionProvider) => ConstantTransferFunctionProvider == null,
            nameof(VentTransferFunctionProvider) => VentTransferFunctionProvider == null,
            _ => true,
        };
    }

    /// <summary>
    /// Exported as one shared instance.
    /// </summary>
    [Export(typeof(IAcousticalModelSerializer), IsSingleton = true)]
    public class AcousticalModelSerializer : IAcousticalModelSerializer
    {
        private readonly IQueryComponentConfiguration componentConfiguration;

        /// <summary>
        /// The composition supplies the component configuration through this constructor.
        /// </summary>
        [ImportingConstructor]
        public AcousticalModelSerializer(IQueryComponentConfiguration componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
        }

        /// <summary>
        /// Fetches and parses the document again on each call, with a new XmlSerializer each time;
        /// nothing is cached.
        /// </summary>
        public AcousticalModel Deserialize()
        {
            XElement document = componentConfiguration.GetConfigurationDocument("AcousticalTransformation", "AcousticalModel");
            // The using declaration disposes the reader when the method returns.
            using var reader = document.CreateReader();
            // If the root is not AcousticalModel, XmlSerializer throws InvalidOperationException.
            return (AcousticalModel)new XmlSerializer(typeof(AcousticalModel)).Deserialize(reader);
        }
    }
}
