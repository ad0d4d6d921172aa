/*
 * Generates pure-tone stimulus signals as a shared singleton ISignalGenerator. After checking that
 * the stimulus type is one it lists, GenerateSignal puts the requested stimulus level on every
 * configured default frequency with zero phase. No power normalisation is done, so each bin
 * carries the full level rather than a share of it.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    using System;
    using System.Linq;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ISignalGenerator), IsSingleton = true)]
    internal class SignalGeneratorPureTone : ISignalGenerator, ILoggable
    {
        private readonly IResponseEngineConfiguration configuration;

        public StimuliType[] StimuliTypes { get; } = { StimuliType.PureTone, StimuliType.Pure };

        [ImportingConstructor]
        public SignalGeneratorPureTone(
            ResponseEngineConfigurationFactory configurationFactory,
            [Instance(IsOptional = true)] ILogging<SignalGeneratorPureTone> logging = null)
        {
            this.Logging = logging;
            // Read once here; every signal uses the default frequencies of this configuration.
            this.configuration = configurationFactory.Configuration;
        }

        public ILogging Logging { get; private set; }

        public AcousticalSignal GenerateSignal(SignalDefinition definition, SimulationEnvironmentType environmentType, HipcConfiguration instrument)
        {
            // An unknown type is logged and rejected before any signal is built.
            if (this.GetSupportedStimulusTypes().Where(stimulus => stimulus.Values.Contains(definition.StimuliType)).Count() == 0)
            {
                this.Log().Error("Invalid stimuli type '{0}'", definition.StimuliType);
                throw new ArgumentException("Invalid stimuli type '{0}'", definition.StimuliType.ToString());
            }

            AcousticalSignal signal = new AcousticalSignal()
            {
                EnvironmentType = environmentType,
                Name = AcousticalSignalName.OutputAcousticalDomain,
                Unit = AcousticalUnit.SoundPressureLevel,
                Values = new PhaseSpectrum()
                {
                    Frequencies = this.configuration.DefaultFrequencies.ToArray()
                }
            };

            // Every bin gets the same level: a stimulus of 65 on a grid of three frequencies gives
            // 65, 65, 65.
            signal.Values.Values = Enumerable.Repeat(definition.Stimulus, signal.Values.Frequencies.Length).ToArray();

            // One zero phase per value keeps the phase and value arrays the same length.
            signal.Values.Phases = Enumerable.Repeat(0.0, signal.Values.Values.Length).ToArray();

            return signal;
        }

        /// <summary>
        /// Creates an Array of supported stimuli with min and max simluation ranges
        /// </summary>
        /// <returns>An array of Stimulus Type Nodes</returns>
        private StimulusTypeNode[] GetSupportedStimulusTypes()
        {
            // The range is 0 to 200, the same as for the broadband generator.
            StimulusTypeNode stimulus = new StimulusTypeNode()
            {
                Values = StimuliTypes,
                MinStimulus = 0.0,
                MaxStimulus = 200.0
            };

            return new StimulusTypeNode[] { stimulus };
        }
    }
}
