namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ISignalGenerator), IsSingleton = true)]
    internal class SignalGeneratorPureToneSpectrum : ISignalGenerator, ILoggable
    {
        private readonly IResponseEngineConfiguration configuration;

        public StimuliType[] StimuliTypes { get; } = { StimuliType.PureToneSpectrum120dBSPL, StimuliType.PureToneSpectrum110dBSPL, StimuliType.PureToneSpectrum100dBSPL, StimuliType.PureToneSpectrum90dBSPL, StimuliType.PureToneSpectrum80dBSPL, StimuliType.PureToneSpectrum70dBSPL };

        [ImportingConstructor]
        public SignalGeneratorPureToneSpectrum(
            ResponseEngineConfigurationFactory configurationFactory,
            [Instance(IsOptional = true)] ILogging<SignalGeneratorPureToneSpectrum> logging = null)
        {
            this.Logging = logging;
            this.configuration = configurationFactory.Configuration;
        }

        public ILogging Logging { get; private set; }

        /// <summary>
        /// As all calculations are made at third octave resolution, the signals defined at 1/24 octave, are thirdOctavesed to limit computation time
        /// </summary>
        public AcousticalSignal GenerateSignal(SignalDefinition definition, SimulationEnvironmentType environmentType, HipcConfiguration instrument)
        {
            // This checks membership of the stimuli type only. MaxStimulus of 120 is not enforced
            // here.
            if (this.GetSupportedStimulusTypes().Where(stimulus => stimulus.Values.Contains(definition.StimuliType)).Count() == 0)
            {
                this.Log().Error("Invalid stimuli type '{0}'", definition.StimuliType);
                throw new ArgumentException("Invalid stimuli type '{0}'", definition.StimuliType.ToString());
            }

            PhaseSpectrum pSpec_broadBand = new PhaseSpectrum(this.configuration.GetBroadbandSpectrum(definition.StimuliType, instrument));

            // Check that the signal values contain the defined frequencies
            if (pSpec_broadBand.Values.Count() != pSpec_broadBand.Frequencies.Count())
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture, "generated signal invalid"));
                throw new ArgumentException("generated signal invalid ");
            }

            // Unlike the broadband generator, power is summed on the configured grid before
            // resampling. The returned signal's total power may therefore differ from
            // definition.Stimulus after interpolation.
            double broadbandSignalPower = 10 * Math.Log10(pSpec_broadBand.Values.ToArray().Select(n => Math.Pow(10, n / 10)).Sum());

            // Define the signal to be equal to the requested broadband signal.
            double levelDiff = definition.Stimulus - broadbandSignalPower;

            // When the grid already matches the defaults, these scaled values are returned on the
            // configured grid.
            double[] broadbandSignal_values = pSpec_broadBand.Values.Select(n => n + levelDiff).ToArray();
            pSpec_broadBand.Values = broadbandSignal_values;

            // Check if the signals have been not been set already
            if (!pSpec_broadBand.Frequencies.SequenceEqual(this.configuration.DefaultFrequencies, new DoubleComparer()))
            {
                // The level-shifted values are resampled onto the default frequencies.
                pSpec_broadBand = new PhaseSpectrum(new PhaseSpectrum()
                {
                    Frequencies = pSpec_broadBand.Frequencies,
                    Values = broadbandSignal_values
                }.ToFrequencies(this.configuration.DefaultFrequencies.ToArray()));
            }

            // Setting Phase Spectrum =0 as per confluence page analysis
            pSpec_broadBand.Phases = Enumerable.Repeat(0.0, pSpec_broadBand.Values.Length).ToArray();

            return new AcousticalSignal()
            {
                EnvironmentType = environmentType,
                Name = AcousticalSignalName.OutputAcousticalDomain,
                Unit = AcousticalUnit.SoundPressureLevel,
                Values = pSpec_broadBand
            };
        }

        /// <summary>
        /// Creates an Array of supported stimuli with min and max simluation ranges
        /// </summary>
        /// <returns>An array of Stimulus Type Nodes</returns>
        private StimulusTypeNode[] GetSupportedStimulusTypes()
        {
            StimulusTypeNode stimulus = new StimulusTypeNode()
            {
                Values = StimuliTypes,
                MinStimulus = 0.0,
                MaxStimulus = 120.0
            };

            return new StimulusTypeNode[] { stimulus };
        }
    }
}
