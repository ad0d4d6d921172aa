/*
 * Builds an acoustical model for one cache key from a deserialized configuration. It picks the
 * entry whose instrument filter regex matches the product model and whose environment type, and
 * closed vent where one is given, fit the key. It then creates the providers that entry defines
 * and describes each gain as a signed sum of named provider transfer functions. Initialize must
 * run before any gain is read, and each gain is computed on first access and then kept; input
 * gains are instead rebuilt on every GetInputGain call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal class ConcreteAcousticalModelConfigurable : IConcreteAcousticalModel
    {
        private AcousticalModelCacheKey acousticalModelCacheKey;
        /// <summary>
        /// Static, so every instance deserializes through whichever serializer the most recent
        /// constructor assigned, because loading happens lazily at first use rather than at
        /// construction.
        /// </summary>
        private static IAcousticalModelSerializer ModelSerializer { get; set; }

        /// <summary>
        /// This order fixes the order in which providers are created and their names registered; a
        /// name whose provider config is null is skipped.
        /// </summary>
        private readonly IEnumerable<string> providerNames = new[]
        {
            nameof(ClinicalPatientTransferFunctionProvider),
            nameof(ConstantTransferFunctionProvider),
            nameof(VentTransferFunctionProvider)

        };

        /// <summary>
        /// Maps each transfer function name to the provider that supplies it; a name offered by two
        /// providers makes Dictionary.Add throw during Initialize.
        /// </summary>
        private readonly IDictionary<string, ITransferFunctionProvider> transferFunctionProviders;
        private readonly ITransferFunctionProviderFactory factory;
        private readonly AcousticalTransferFunctionHelper transferFunctionHelper;
        private readonly IVentHiCombinatorFactory ventHiCombinatorFactory;
        /// <summary>
        /// Deserializes on the first read of AcousticalModel, once per instance, and the Lazy keeps
        /// the result for later reads.
        /// </summary>
        private readonly Lazy<AcousticalModel> acousticalModelDelegate = new Lazy<AcousticalModel>(() => { return ModelSerializer.Deserialize(); });
        private AcousticalModel acousticalModel;
        private Lazy<AcousticalTransferFunction> simpleInputGainDelegate;
        private AcousticalTransferFunction simpleInputGain;
        private Lazy<AcousticalTransferFunction> coilInputGainDelegate;
        private AcousticalTransferFunction coilInputGain;
        private Lazy<AcousticalTransferFunction> ventGainDelegate;
        private AcousticalTransferFunction ventGain;
        private Lazy<AcousticalTransferFunction> outputGainDelegate;
        private AcousticalTransferFunction outputGain;
        private Lazy<AcousticalTransferFunction> unaidedGainDelegate;
        private AcousticalTransferFunction unaidedGain;
        private Lazy<AcousticalTransferFunction> remReferenceGainDelegate;
        private AcousticalTransferFunction remReferenceGain;
        private Lazy<IVentHiCombinator> ventHiCombinatorDelegate;
        private IVentHiCombinator ventHiCombinator;
        private Lazy<AcousticalTransferFunction> conversionHlDelegate;
        private AcousticalTransferFunction conversionHl;

        public ConcreteAcousticalModelConfigurable(ITransferFunctionProviderFactory factory, AcousticalTransferFunctionHelper transferFunctionHelper, IVentHiCombinatorFactory ventHiCombinatorFactory, IAcousticalModelSerializer modelSerializer)
        {
            this.factory = factory;
            this.transferFunctionHelper = transferFunctionHelper;
            this.ventHiCombinatorFactory = ventHiCombinatorFactory;
            this.transferFunctionProviders = new Dictionary<string, ITransferFunctionProvider>();
            ModelSerializer = modelSerializer;
        }

        public void Initialize(AcousticalModelCacheKey acousticalModelCacheKey)
        {
            this.acousticalModelCacheKey = acousticalModelCacheKey;
            ParseConfiguration();
        }

        /// <summary>
        /// Each property copies the Lazy result into a plain field on first read; a null result is
        /// not stored, so later reads go back to the Lazy, which still returns its cached null.
        /// Reading a gain before Initialize fails because the Lazy fields are still null.
        /// </summary>
        private AcousticalModel AcousticalModel => acousticalModel ?? (acousticalModel = acousticalModelDelegate.Value);
        public AcousticalTransferFunction SimpleInputGain => simpleInputGain ?? (simpleInputGain = simpleInputGainDelegate.Value);
        public AcousticalTransferFunction CoilInputGain => coilInputGain ?? (coilInputGain = coilInputGainDelegate.Value);
        public AcousticalTransferFunction VentGain => ventGain ?? (ventGain = ventGainDelegate.Value);
        public AcousticalTransferFunction OutputGain => outputGain ?? (outputGain = outputGainDelegate.Value);
        public AcousticalTransferFunction UnaidedGain => unaidedGain ?? (unaidedGain = unaidedGainDelegate.Value);
        public AcousticalTransferFunction RemReferenceGain => remReferenceGain ?? (remReferenceGain = remReferenceGainDelegate.Value);
        public IVentHiCombinator VentHiCombinator => ventHiCombinator ?? (ventHiCombinator = ventHiCombinatorDelegate.Value);
        public AcousticalTransferFunction ConversionHL => conversionHl ?? (conversionHl = conversionHlDelegate.Value);
        /// <summary>
        /// These read straight from the key, so they also need Initialize to have run.
        /// </summary>
        public double[] ModelFrequencies => acousticalModelCacheKey.ModelFrequencies;
        public SimulationEnvironmentType SimulationEnvType => acousticalModelCacheKey.SimulationEnvironment.EnvironmentType;

        public bool UseMicPositionDependentInputGain
        {
            get
            {
                // True when every InputGain entry is position dependent, and also true when the
                // entry has no input gains at all; the configuration entry is selected again on
                // each read.
                var concreteAcousticalModelElem = GetConcreteAcousticalModel();
                return GetUsePositionDependentInputGain(concreteAcousticalModelElem);
            }
        }

        public AcousticalTransferFunction GetInputGain(FreeFieldAngle incidenceAngle, MicrophonePosition? microphonePosition)
        {

            var inputGainKey = new InputGainKey(incidenceAngle, microphonePosition);

            var concreteAcousticalModelElem = GetConcreteAcousticalModel();

            // BuildInputGains throws when no entry matches, so this check only catches an entry
            // whose summed transfer function came back null because a provider returned null.
            var inputGain = BuildInputGains(concreteAcousticalModelElem, inputGainKey);
            if (inputGain == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "No input gain available for {0}", inputGainKey));
            }
            return inputGain;
        }

        private AcousticalTransferFunction BuildInputGains(
            ConcreteAcousticalModel concreteAcousticalModelElem,
            InputGainKey inputGainKey)
        {
            // SingleOrDefault throws if two entries produce the same key, for example two
            // position-independent entries for one angle.
            var inputGainElement = concreteAcousticalModelElem.InputGain.SingleOrDefault(ie => GetKey(ie).Equals(inputGainKey));
            if (inputGainElement != null)
            {
                return BuildTransferFunction(new[] { inputGainElement.TransferFunction });
            }
            throw new InvalidOperationException($"No transfer function found for {inputGainKey}");
        }

        private static InputGainKey GetKey(InputGain inputGainElement)
        {
            MicrophonePosition? micPosition = null;

            // Position-independent entries get a null mic position, so they only match a request
            // whose microphonePosition is null.
            if (inputGainElement.PositionDependent)
            {
                micPosition = ToEnum<MicrophonePosition>(inputGainElement.MicPosition);
            }

            return new InputGainKey(ToEnum<FreeFieldAngle>(inputGainElement.FreeFieldAngle), micPosition);
        }

        private static bool GetUsePositionDependentInputGain(ConcreteAcousticalModel concreteAcousticalModelElem)
        {
            return concreteAcousticalModelElem.InputGain.Aggregate(true, (current, inputGainElement) => current && inputGainElement.PositionDependent);
        }

        private void ParseConfiguration()
        {
            var concreteAcousticalModelElem = GetConcreteAcousticalModel();

            // Providers are registered before the lazy gains are defined, and those gains look
            // names up in the registry only when first read.
            PopulateTransferFunctionProviders(concreteAcousticalModelElem);

            CombineTransferFunctions(concreteAcousticalModelElem);
        }

        private ConcreteAcousticalModel GetConcreteAcousticalModel()
        {
            var productModel = acousticalModelCacheKey.SimulationEnvironment.InstrumentKey.ProductModel();

            // Filters are tried in configuration order and First takes the first match, throwing
            // InvalidOperationException when none matches; an unanchored pattern matches anywhere
            // inside the product model.
            var concreteAcousticalModelNames = from i in AcousticalModel.ConcreteAcousticalModelSelection.InstrumentFilters
                                               where Regex.IsMatch(productModel, i.ProductModelPattern)
                                               select i.ConcreteModelName;

            var concreteAcousticalModelName = concreteAcousticalModelNames.First();

            //Search for a closed vent matching the current environment closed vent if any exists

            var concreteAcousticalModelElem = AcousticalModel.ConcreteAcousticalModel.FirstOrDefault(model =>
            {
                // Entries whose SimulationEnvironmentType does not parse as the enum are skipped;
                // this first pass accepts only entries naming a ClosedVent equal, ignoring case,
                // to the environment's TemporaryClosedVent text.
                if (model.Name == concreteAcousticalModelName && Enum.TryParse(model.SimulationEnvironmentType, out SimulationEnvironmentType modelType) && modelType == acousticalModelCacheKey.SimulationEnvironment.EnvironmentType)
                {
                    if (!string.IsNullOrEmpty(model.ClosedVent))
                        return string.Equals(model.ClosedVent, acousticalModelCacheKey.SimulationEnvironment.TemporaryClosedVent.ToString(), StringComparison.InvariantCultureIgnoreCase);
                }
                return false;
            });

            //Fall back to a model matching the name and EnvironmentType
            if (concreteAcousticalModelElem == null)
            {
                // The fallback ignores ClosedVent, so it takes the first entry with matching name
                // and type even if that entry names a different closed vent.
                concreteAcousticalModelElem = AcousticalModel.ConcreteAcousticalModel.FirstOrDefault(
                    model => model.Name == concreteAcousticalModelName && Enum.TryParse(model.SimulationEnvironmentType, out SimulationEnvironmentType modelType) && modelType == acousticalModelCacheKey.SimulationEnvironment.EnvironmentType);
            }

            if (concreteAcousticalModelElem == null)
            {
                throw new NotImplementedException(
                    $"Cannot find a ConcreteAcousticalModel with name '{concreteAcousticalModelName}' for EnvironmentType '{acousticalModelCacheKey.SimulationEnvironment.EnvironmentType}'. Check the AcousticalModel configuration file.");
            }

            return concreteAcousticalModelElem;
        }

        private void PopulateTransferFunctionProviders(ConcreteAcousticalModel transferFunctionProvidersElem)
        {
            var transferFunctionProviderProviderConfigs = new TransferFunctionProviderCollection(transferFunctionProvidersElem.TransferFunctionProviders);
            var standardFrequencies = transferFunctionHelper.GetStandardFrequencies(acousticalModelCacheKey.SimulationEnvironment.InstrumentKey);

            var definedProviderNames = providerNames.Where(name => !transferFunctionProviderProviderConfigs.IsProviderNull(name));
            // Select is deferred, so factory.Create runs inside the foreach, once per defined
            // provider name, in providerNames order.
            var providers = definedProviderNames.Select(name => factory
                .Create(name, acousticalModelCacheKey, standardFrequencies, transferFunctionProviderProviderConfigs));
            foreach (var provider in providers)
            {
                // A second Initialize call would add the same names again and make Dictionary.Add
                // throw ArgumentException.
                provider.TransferFunctionNames.ForEach(name => transferFunctionProviders.Add(name, provider));
            }
        }

        private void CombineTransferFunctions(ConcreteAcousticalModel concreteAcousticalModelElem)
        {
            // Each Lazy captures the selected entry; a missing section gives null through ?. and
            // so a null gain, while CoilInputGain and RemReferenceGain come from an empty list and
            // equal the starting null transfer function.
            simpleInputGainDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(concreteAcousticalModelElem?.SimpleInputGain?.TransferFunction));
            coilInputGainDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(Array.Empty<TransferFunctionXmlConfig>()));
            outputGainDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(concreteAcousticalModelElem?.OutputGain?.TransferFunction));
            unaidedGainDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(concreteAcousticalModelElem?.UnaidedGain?.TransferFunction));
            remReferenceGainDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(Array.Empty<TransferFunctionXmlConfig>()));
            ventGainDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(concreteAcousticalModelElem?.VentGain?.TransferFunction));
            conversionHlDelegate = new Lazy<AcousticalTransferFunction>(() => BuildTransferFunction(concreteAcousticalModelElem?.HearingLossConversion?.TransferFunction));
            // Without null-conditional operators, an entry lacking VentHiPathCombinator throws
            // NullReferenceException on the first read of VentHiCombinator instead of yielding
            // null.
            ventHiCombinatorDelegate = new Lazy<IVentHiCombinator>(() => ventHiCombinatorFactory.Create(concreteAcousticalModelElem.VentHiPathCombinator.Combinator));
        }

        private AcousticalTransferFunction BuildTransferFunction(IEnumerable<TransferFunctionXmlConfig> transferFunctions)
        {

            if (transferFunctions == null)
            {
                return null;
            }

            // Accumulation starts from GetNullTransferFunction over the model frequencies, so an
            // empty list returns that value unchanged.
            var accumulatedTransferFunction = AcousticalTransferFunctionHelper.GetNullTransferFunction(acousticalModelCacheKey.ModelFrequencies);

            foreach (var transferFunction in transferFunctions.Where(be => be != null))
            {
                // A name that no provider registered throws KeyNotFoundException here.
                var transferFunctionProvider = transferFunctionProviders[transferFunction.Name];
                var currentTransferFunction = transferFunctionProvider.GetTransferFunction(transferFunction.Name);
                if (currentTransferFunction == null)
                {
                    // One missing component discards the whole sum, so the gain becomes null
                    // rather than partial.
                    return null;
                }

                // Only the exact, case-sensitive "neg" subtracts and any other sign, including
                // null, adds; for entries A, B marked "neg", and C, the result is start + A - B +
                // C.
                if (transferFunction.Sign == "neg")
                {
                    accumulatedTransferFunction -= (AcousticalTransferFunction)currentTransferFunction;
                }
                else
                {
                    accumulatedTransferFunction += (AcousticalTransferFunction)currentTransferFunction;
                }
            }

            return accumulatedTransferFunction;
        }

        private static T ToEnum<T>(string value)
        {
            // Enum.Parse here is case-sensitive and throws ArgumentException for unknown names and
            // ArgumentNullException for null, so a bad angle or mic position string fails the
            // lookup.
            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
