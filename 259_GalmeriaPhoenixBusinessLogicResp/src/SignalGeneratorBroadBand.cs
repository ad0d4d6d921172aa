/*
 * Generates broadband stimulus signals for the listed stimulus types as a shared singleton
 * ISignalGenerator. GenerateSignal takes the instrument's stored spectrum for the stimulus type
 * from configuration. It moves that spectrum onto the default frequency grid when its frequencies
 * differ and sets all phases to zero. It then shifts every level by one dB offset so the summed
 * power equals the requested stimulus level.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ISignalGenerator), IsSingleton = true)]
    internal class SignalGeneratorBroadBand : ISignalGenerator, ILoggable
    {
        private readonly IResponseEngineConfiguration configuration;

        /// <summary>
        /// GetSupportedStimulusTypes wraps this array in its single node, so it decides which
        /// definitions GenerateSignal accepts.
        /// </summary>
        public StimuliType[] StimuliTypes { get; } = { StimuliType.FlatBroadband, StimuliType.ILTASSpeechShapedNoise, StimuliType.Speech, StimuliType.ISTS, StimuliType.FlatBandLimited, StimuliType.SpeechShaped50dBSPL, StimuliType.SpeechShaped60dBSPL, StimuliType.SpeechShaped70dBSPL, StimuliType.SpeechShaped80dBSPL, StimuliType.SpeechShaped90dBSPL, StimuliType.SpeechShaped100dBSPL, StimuliType.SpeechShaped110dBSPL, StimuliType.SpeechShaped120dBSPL };

        [ImportingConstructor]
        public SignalGeneratorBroadBand(
            ResponseEngineConfigurationFactory configurationFactory,
            [Instance(IsOptional = true)] ILogging<SignalGeneratorBroadBand> logging = null)
        {
            this.Logging = logging;
            // The configuration is read once at construction and shared by every later call.
            this.configuration = configurationFactory.Configuration;
        }

        public ILogging Logging { get; private set; }

        /// <summary>
        /// As all calculations are made at third octave resolution, the signals defined at 1/24 octave, are thirdOctavesed to limit computation time
        /// </summary>
        public AcousticalSignal GenerateSignal(SignalDefinition definition, SimulationEnvironmentType environmentType, HipcConfiguration instrument)
        {
            // Only membership of the stimulus type decides; an unknown type is logged and rejected
            // before any configuration lookup.
            if (this.GetSupportedStimulusTypes().Where(stimulus => stimulus.Values.Contains(definition.StimuliType)).Count() == 0)
            {
                this.Log().Error("Invalid stimuli type '{0}'", definition.StimuliType);
                throw new ArgumentException("Invalid stimuli type '{0}'", definition.StimuliType.ToString());
            }

            PhaseSpectrum pSpec_broadBand = new PhaseSpectrum(this.configuration.GetBroadbandSpectrum(definition.StimuliType, instrument));

            // Check if the signals have been not been set already
            if (!pSpec_broadBand.Frequencies.SequenceEqual(this.configuration.DefaultFrequencies, new DoubleComparer()))
            {
                // Resampling happens before scaling, so the power below is computed on the default
                // frequencies.
                pSpec_broadBand = new PhaseSpectrum(pSpec_broadBand.ToFrequencies(this.configuration.DefaultFrequencies.ToArray()));
            }

            // Setting Phase Spectrum =0 as per confluence page analysis
            pSpec_broadBand.Phases = Enumerable.Repeat(0.0, pSpec_broadBand.Values.Length).ToArray();

            AcousticalSignal signal_broadBand = new AcousticalSignal()
            {
                EnvironmentType = environmentType,
                Name = AcousticalSignalName.OutputAcousticalDomain,
                Unit = AcousticalUnit.SoundPressureLevel,
                Values = pSpec_broadBand
            };

            // Check that the signal values contain the defined frequencies
            if (signal_broadBand.Values.Values.Count() != signal_broadBand.Values.Frequencies.Count())
            {
                this.Log().Error(string.Format(CultureInfo.InvariantCulture, "generated signal invalid"));
                throw new ArgumentException("generated signal invalid ");
            }

            // Total power sums the bins as linear power: two 60 dB bins give 10*log10(2,000,000),
            // about 63.0 dB.
            double broadbandSignalPower = 10 * Math.Log10(pSpec_broadBand.Values.ToArray().Select(n => Math.Pow(10, n / 10)).Sum());

            // Define the signal to be equal to the requested broadband signal.
            double levelDiff = definition.Stimulus - broadbandSignalPower;

            // Adding the same offset to every bin keeps the spectral shape; with a 70 dB stimulus
            // the offset is about 7.0 dB, each bin becomes about 67.0 dB and the total becomes 70
            // dB.
            double[] broadbandSignal_values = pSpec_broadBand.Values.Select(n => n + levelDiff).ToArray();

            // The scaled values replace the spectrum values only after the power was measured from
            // the unscaled ones.
            signal_broadBand.Values.Values = broadbandSignal_values;

            return signal_broadBand;
        }

        /// <summary>
        /// Creates an Array of supported stimuli with min and max simluation ranges
        /// </summary>
        /// <returns>An array of Stimulus Type Nodes</returns>
        private StimulusTypeNode[] GetSupportedStimulusTypes()
        {
            // This one node carries the stimulus range 0 to 200 for all listed types.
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
