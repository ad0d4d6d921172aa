/*
 * Assembles ordered lists of simulation block settings for several simulation modes. Each list is
 * built by a fresh block setup provider wrapping the given effect value provider. Every mode with
 * a gain path uses the same DSP core order: analysis, input correction, frequency lowering only
 * when that effect is defined, gain path, MPO, synthesis and safety MPO. The modes differ in what
 * surrounds the core: a microphone or telecoil front end before it, and back end and receiver
 * after it. The tinnitus mode replaces the core's middle, and the zero-input mode has no DSP
 * block.
 */
namespace Syrora.MpHal.DeviceSimulationManager
{
    using System;
    using System.Collections.Generic;
    using Syrora.MpHal.DeviceSimulationEngine;

    public static class SimulationSetupProvider
    {
        /// <summary>
        /// Builds DSP blocks only, with no front end, back end or receiver, so no configuration
        /// argument is taken.
        /// </summary>
        internal static List<Settings> GetSettingsToSimulateDspOnlyFixedDirGain(double aamWeight, ISimulationEffectValueProvider simulationEffectValueProvider)
        {
            var result = new List<Settings>();
            var blockSetting = new SimulationBlockSetupProvider(simulationEffectValueProvider);

            result.Add(blockSetting.GetDspAnalysisSettings());
            result.Add(blockSetting.GetDspInputCorrectionSettings());
            // The frequency lowering block is added only when the effect definitions loaded by
            // Populate contain "FrequencyLoweringEnable".
            if (simulationEffectValueProvider.EffectExists("FrequencyLoweringEnable"))
            {
                result.Add(blockSetting.GetDspFrequencyLoweringSettings());
            }

            var dspGainPathSettings = blockSetting.GetDspGainPathSettings(aamWeight);
            // Correction is switched off on the gain path settings after they are built and before
            // they are added.
            dspGainPathSettings.Fog.CorrectionEnable = false;
            result.Add(dspGainPathSettings);

            result.Add(blockSetting.GetDspMpoSettings());
            result.Add(blockSetting.GetDspSynthesisSettings());
            result.Add(blockSetting.GetDspSafetyMpoSettings());
            return result;
        }

        /// <summary>
        /// Surrounds the DSP core with microphone and front end settings before it, and back end
        /// and receiver settings after it, all read from the given configuration.
        /// </summary>
        internal static List<Settings> GetSimulateAcousticInputsBlockSettings(IReadOnlyDictionary<string, object> hipcConfiguration, double aamWeight, ISimulationEffectValueProvider simulationEffectValueProvider)
        {
            var result = new List<Settings>();
            var blockSetting = new SimulationBlockSetupProvider(simulationEffectValueProvider);

            result.Add(blockSetting.GetMicrophoneSettings(hipcConfiguration));
            result.Add(blockSetting.GetFrontEndSettings(hipcConfiguration));

            result.Add(blockSetting.GetDspAnalysisSettings());
            result.Add(blockSetting.GetDspInputCorrectionSettings());
            if (simulationEffectValueProvider.EffectExists("FrequencyLoweringEnable"))
            {
                result.Add(blockSetting.GetDspFrequencyLoweringSettings());
            }

            var dspGainPathSettings = blockSetting.GetDspGainPathSettings(aamWeight);
            dspGainPathSettings.Fog.CorrectionEnable = false;
            result.Add(dspGainPathSettings);

            result.Add(blockSetting.GetDspMpoSettings());
            result.Add(blockSetting.GetDspSynthesisSettings());
            result.Add(blockSetting.GetDspSafetyMpoSettings());
            // Passes no names and false here, as the telecoil and tinnitus modes do; only the
            // zero-input mode passes true.
            result.Add(blockSetting.GetBackEndSettings(hipcConfiguration, Array.Empty<string>(), false));
            result.Add(blockSetting.GetReceiverSettings(hipcConfiguration));

            return result;
        }

        /// <summary>
        /// Has the same shape as the acoustic mode, but the input side is the telecoil front end
        /// plus an auxiliary IIR block, and the gain path comes from the auxiliary variant.
        /// </summary>
        internal static List<Settings> GetSimulateTelecoilBlockSettings(IReadOnlyDictionary<string, object> hipcConfiguration, double aamWeight, ISimulationEffectValueProvider simulationEffectValueProvider)
        {
            var result = new List<Settings>();
            var blockSetting = new SimulationBlockSetupProvider(simulationEffectValueProvider);

            result.Add(blockSetting.GetFrontEndTelecoilSettings(hipcConfiguration));
            result.Add(blockSetting.GetDspAuxIirSettings());

            result.Add(blockSetting.GetDspAnalysisSettings());
            result.Add(blockSetting.GetDspInputCorrectionSettings());
            if (simulationEffectValueProvider.EffectExists("FrequencyLoweringEnable"))
            {
                result.Add(blockSetting.GetDspFrequencyLoweringSettings());
            }

            var dspGainPathSettings = blockSetting.GetDspGainPathAuxSettings(aamWeight);
            dspGainPathSettings.Fog.CorrectionEnable = false;
            result.Add(dspGainPathSettings);

            result.Add(blockSetting.GetDspMpoSettings());
            result.Add(blockSetting.GetDspSynthesisSettings());
            result.Add(blockSetting.GetDspSafetyMpoSettings());
            result.Add(blockSetting.GetBackEndSettings(hipcConfiguration, Array.Empty<string>(), false));
            result.Add(blockSetting.GetReceiverSettings(hipcConfiguration));

            return result;
        }

        /// <summary>
        /// Starts from a generated tinnitus input and skips input correction, frequency lowering
        /// and the gain path. The tinnitus block sits between analysis and MPO.
        /// </summary>
        internal static List<Settings> GetSimulateTinnitusGainBlockSettings(IReadOnlyDictionary<string, object> hipcConfiguration, ISimulationEffectValueProvider simulationEffectValueProvider)
        {
            var result = new List<Settings>();
            var blockSetting = new SimulationBlockSetupProvider(simulationEffectValueProvider);

            result.Add(blockSetting.GetDspTinnitusSimulationInputGenerationSettings());
            result.Add(blockSetting.GetDspAnalysisSettings());
            result.Add(blockSetting.GetDspTinnitusSettings());
            result.Add(blockSetting.GetDspMpoSettings());
            result.Add(blockSetting.GetDspSynthesisSettings());
            result.Add(blockSetting.GetDspSafetyMpoSettings());
            result.Add(blockSetting.GetBackEndSettings(hipcConfiguration, Array.Empty<string>(), false));
            result.Add(blockSetting.GetReceiverSettings(hipcConfiguration));

            return result;
        }

        /// <summary>
        /// Adds only the back end, with its last argument true, and the receiver; no DSP block is
        /// included.
        /// </summary>
        internal static List<Settings> GetSimulateZeroAcousticInputsBlockSettings(IReadOnlyDictionary<string, object> hipcConfiguration, ISimulationEffectValueProvider simulationEffectValueProvider)
        {
            var result = new List<Settings>();
            var blockSetting = new SimulationBlockSetupProvider(simulationEffectValueProvider);

            result.Add(blockSetting.GetBackEndSettings(hipcConfiguration, Array.Empty<string>(), true));
            result.Add(blockSetting.GetReceiverSettings(hipcConfiguration));

            return result;
        }
    }
}
