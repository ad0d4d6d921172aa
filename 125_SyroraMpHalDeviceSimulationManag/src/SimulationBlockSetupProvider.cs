/*
 * Builds the settings objects that configure each simulated signal-processing block, drawing every
 * value from the one ISimulationEffectValueProvider handed to the constructor. Values come from
 * three sources: effect parameters looked up by parameter name plus effect name, platform
 * parameters looked up by name alone, and transformation-model constants resolved against a
 * caller-supplied instrument dictionary. Optional values are read through Try calls or
 * EffectExists checks and replaced by fixed fallbacks or alternative keys when absent, and stored
 * double arrays are cast to int arrays wherever an index map is expected. The only state is the
 * provider reference, so the methods can be called in any order and each call reads the provider
 * afresh.
 */
namespace Syrora.MpHal.DeviceSimulationManager;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.DeviceSimulationEngine;

internal class SimulationBlockSetupProvider
{
    /// <summary>
    /// Only source of data for every method; the constructor does not check it, so a null provider
    /// fails on the first call of any getter.
    /// </summary>
    private readonly ISimulationEffectValueProvider valueProvider;

    internal SimulationBlockSetupProvider(ISimulationEffectValueProvider valueProvider)
    {
        this.valueProvider = valueProvider;
    }

    /// <summary>
    /// Fills the auxiliary IIR block from the InputCorrectionTelecoilShoe effect and the platform
    /// sampling frequency. The enable flag is stored as a double and mapped with != 0, so 1.0 gives
    /// true and 0.0 gives false; the two biquad coefficient arrays pass through unchanged.
    /// </summary>
    internal DspAuxIirSettings GetDspAuxIirSettings()
    {
        return new DspAuxIirSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            AuxIir1Enable = this.valueProvider.GetParameter<double>("auxIir1Enable", "InputCorrectionTelecoilShoe") != 0,
            AuxIir1BiquadCoeffs1 = this.valueProvider.GetParameter<double[]>("auxIir1BiquadCoeffs1", "InputCorrectionTelecoilShoe"),
            AuxIir1BiquadCoeffs2 = this.valueProvider.GetParameter<double[]>("auxIir1BiquadCoeffs2", "InputCorrectionTelecoilShoe"),
            SamplingFrequency = this.valueProvider.GetEsPlatformParameter<double>("samplingFrequency")
        };
    }

    /// <summary>
    /// Reads the frequency-lowering enable, weight and map from three separate effects, plus the
    /// platform FFT size. The stored map is a jagged double matrix that is truncated entry by entry
    /// to ints, so [[3.0, 4.0], [5.0]] becomes [[3, 4], [5]], keeping each row's length.
    /// </summary>
    internal DspFrequencyLoweringSettings GetDspFrequencyLoweringSettings()
    {
        return new DspFrequencyLoweringSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            FlEnable = this.valueProvider.GetParameter<double>("flEnable", "FrequencyLoweringEnable") != 0,
            FlFTmap = this.valueProvider.GetParameter<double[][]>("flFTmap", "FrequencyLoweringConfiguration").Select(row => row.Select(index => (int)index).ToArray()).ToArray(),
            FlwFT = this.valueProvider.GetParameter<double>("flwFT", "FrequencyLoweringWeight"),
            FilterbankFftsize = (int)this.valueProvider.GetEsPlatformParameter<double>("filterbankFftsize")
        };
    }

    /// <summary>
    /// Only the tinnitus volume bias and sampling rate are needed here, and both are platform
    /// values, so no effect has to exist for this block.
    /// </summary>
    internal DspTinnitusSignalGeneratorSettings GetDspTinnitusSimulationInputGenerationSettings()
    {
        return new DspTinnitusSignalGeneratorSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            TinnitusVolumeBias = this.valueProvider.GetEsPlatformParameter<double>("tinnitusVolumeBias"),
            SamplingFrequency = this.valueProvider.GetEsPlatformParameter<double>("samplingFrequency")
        };
    }

    /// <summary>
    /// Returns the shaping settings typed as the base Settings. Both gainpath values are optional:
    /// the Try results are ignored, so whatever the provider leaves in the out variables is passed
    /// on, and a null gainpathMap stays null through the ?. operator. The control-path map has no
    /// such guard and is converted unconditionally.
    /// </summary>
    internal Settings GetDspTinnitusSettings()
    {
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathAlpha", out var gainpathAlpha);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathMap", out var gainpathMap);
        return new DspTinnitusShapingSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            TinnitusShapingGain = this.valueProvider.GetParameter<double[]>("tinnitusShapingGain", "TinnitusShapingLevel"),
            GainpathAlpha = gainpathAlpha,
            GainpathMap = gainpathMap?.Select(index => (int)index).ToArray(),
            CtrlpathMap = this.valueProvider.GetEsPlatformParameter<double[]>("ctrlpathMap").Select(value => (int)value).ToArray()
        };
    }

    /// <summary>
    /// Front and rear microphone correction curves both come from the InputCorrectionMicPath effect
    /// and are copied into the result without any conversion.
    /// </summary>
    internal DspInputCorrectionSettings GetDspInputCorrectionSettings()
    {
        var returnValue = new DspInputCorrectionSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            CalibInputCorrectionFront = this.valueProvider.GetParameter<double[]>("calibInputCorrectionFront", "InputCorrectionMicPath"),
            CalibInputCorrectionRear = this.valueProvider.GetParameter<double[]>("calibInputCorrectionRear", "InputCorrectionMicPath")
        };
        return returnValue;
    }

    /// <summary>
    /// Analysis side of the filter bank. FFT size and channel count are stored as doubles and
    /// truncated to int, e.g. 128.0 becomes 128; downsampling and delay stay doubles. It reads the
    /// same size, channel, downsampling and sampling-rate keys as the synthesis getter below, so
    /// the two sides of the bank share those values.
    /// </summary>
    internal DspAnalysisSettings GetDspAnalysisSettings()
    {
        var returnValue = new DspAnalysisSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            FilterbankFftsize = (int)this.valueProvider.GetEsPlatformParameter<double>("filterbankFftsize"),
            FilterbankNumchan = (int)this.valueProvider.GetEsPlatformParameter<double>("filterbankNumchan"),
            FilterbankPrototypefilterAnalysis = this.valueProvider.GetEsPlatformParameter<double[]>("filterbankPrototypefilterAnalysis"),
            FilterbankDownsampling = this.valueProvider.GetEsPlatformParameter<double>("filterbankDownsampling"),
            FilterbankDelayAnalysis = this.valueProvider.GetEsPlatformParameter<double>("filterbankDelayAnalysis"),
            SamplingFrequency = this.valueProvider.GetEsPlatformParameter<double>("samplingFrequency")
        };
        return returnValue;
    }

    /// <summary>
    /// Mirror of the analysis getter using the synthesis prototype filter and synthesis delay, and
    /// additionally reading the platform ddcMultiplier, which only this block receives.
    /// </summary>
    internal DspSynthesisSettings GetDspSynthesisSettings()
    {
        var returnValue = new DspSynthesisSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            FilterbankFftsize = (int)this.valueProvider.GetEsPlatformParameter<double>("filterbankFftsize"),
            FilterbankNumchan = (int)this.valueProvider.GetEsPlatformParameter<double>("filterbankNumchan"),
            FilterbankPrototypefilterSynthesis = this.valueProvider.GetEsPlatformParameter<double[]>("filterbankPrototypefilterSynthesis"),
            FilterbankDownsampling = this.valueProvider.GetEsPlatformParameter<double>("filterbankDownsampling"),
            FilterbankDelaySynthesis = this.valueProvider.GetEsPlatformParameter<double>("filterbankDelaySynthesis"),
            DdcMultiplier = this.valueProvider.GetEsPlatformParameter<double>("ddcMultiplier"),
            SamplingFrequency = this.valueProvider.GetEsPlatformParameter<double>("samplingFrequency")
        };
        return returnValue;
    }

    /// <summary>
    /// Builds the safety MPO block. The correction dictionary uses the same three keys and sources
    /// as the one in the public GetDspMpoSettings, and the tech and client MPO values come from the
    /// same effects as in GetMpoSettings, so changing a source in one place should be matched in
    /// the others.
    /// </summary>
    internal DspSafetyMpoSettings GetDspSafetyMpoSettings()
    {
        // Each key gathers one correction curve from a different effect; a missing effect surfaces
        // from GetParameter here, before the result object is created.
        var calibOutputCorrection = new Dictionary<string, double[]>
        {
            ["ReceiverSpeaker"] = this.valueProvider.GetParameter<double[]>("calibOutputCorrectionReceiverSpeaker", "PowerLevelVariant"),
            ["AcousticsAndVent"] = this.valueProvider.GetParameter<double[]>("calibOutputCorrectionAcousticsAndVent", "OutputCorrectionAcousticsAndVent"),
            ["EarAnatomy"] = this.valueProvider.GetParameter<double[]>("calibOutputCorrectionEarAnatomy", "OutputCorrectionEarAnatomy")
        };
        var returnValue = new DspSafetyMpoSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            SafetyMpoLeAtkCoef = this.valueProvider.GetEsPlatformParameter<double>("safetyMpoLeAtkCoef"),
            SafetyMpoLeRelCoef = this.valueProvider.GetEsPlatformParameter<double>("safetyMpoLeRelCoef"),
            SafetyMpoCalibValue = this.valueProvider.GetEsPlatformParameter<double>("safetyMpoCalibValue"),
            SafetyMpoUserValueOffset = this.valueProvider.GetEsPlatformParameter<double>("safetyMpoUserValueOffset"),
            SafetyMpoNonuserValueOffset = this.valueProvider.GetEsPlatformParameter<double>("safetyMpoNonuserValueOffset"),
            CalibOutputCorrection = calibOutputCorrection,
            MpoTechValue = this.valueProvider.GetParameter<double[]>("mpoTechValue", "PowerLevelVariant"),
            MpoValue = this.valueProvider.GetParameter<double[]>("mpoValue", "MPOClient")
        };
        return returnValue;
    }

    /// <summary>
    /// Assembles the main gain path: two compressor gain tables, full-on-gain limits, control path
    /// and mic-path values. aamWeight is not read from the provider but supplied by the caller and
    /// copied into the compressor settings. The aux variant below repeats this assembly step by
    /// step, so edits here usually need to be repeated there.
    /// </summary>
    internal DspGainPathSettings GetDspGainPathSettings(double aamWeight)
    {
        // The dictionary holds a single entry, keyed "OutputCorrection", taken from the
        // MicPathVentGain effect.
        var internalMic = new Dictionary<string, double[]>
        {
            ["OutputCorrection"] = this.valueProvider.GetParameter<double[]>("internalMicOutputCorrection", "MicPathVentGain")
        };
        // Regular compression table from CompressionMap; the AAM table below has the same four
        // fields read from AutoAdaptationMap under the compressorAamGain names.
        var gain = new GainSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            Kneepoints = this.valueProvider.GetParameter<double[][]>("compressorGainKneepoints", "CompressionMap"),
            Maxval = this.valueProvider.GetParameter<double[]>("compressorGainMaxval", "CompressionMap"),
            Minval = this.valueProvider.GetParameter<double[]>("compressorGainMinval", "CompressionMap"),
            Values = this.valueProvider.GetParameter<double[][]>("compressorGainValues", "CompressionMap")
        };

        var aamGain = new GainSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            Kneepoints = this.valueProvider.GetParameter<double[][]>("compressorAamGainKneepoints", "AutoAdaptationMap"),
            Maxval = this.valueProvider.GetParameter<double[]>("compressorAamGainMaxval", "AutoAdaptationMap"),
            Minval = this.valueProvider.GetParameter<double[]>("compressorAamGainMinval", "AutoAdaptationMap"),
            Values = this.valueProvider.GetParameter<double[][]>("compressorAamGainValues", "AutoAdaptationMap")
        };

        // Devices without a MicPathInputGain effect get an input gain of 0 rather than an error.
        var micPathInputGain = this.valueProvider.EffectExists("MicPathInputGain") ?
            this.valueProvider.GetParameter<double>("micPathInputGain", "MicPathInputGain") : 0;

        // Exactly one of the two reference-test values is looked up: when the array form
        // fogReferenceTestGain2 is found, the scalar stays 0; only when it is missing is the
        // scalar fogReferenceTestGain read, and then ReferenceTestGain2 carries whatever the
        // failed Try left in its out variable.
        var oldReferenceTestGain = 0d;
        if (!this.valueProvider.TryGetParameter<double[]>("fogReferenceTestGain2", "GainControlReferenceTest", out var newReferenceTestGain))
        {
            oldReferenceTestGain = this.valueProvider.GetParameter<double>("fogReferenceTestGain", "GainControlReferenceTest");
        }

        // All hybrid compressor values are optional and their Try results are ignored, so absent
        // parameters pass on whatever the provider writes to the out variables.
        this.valueProvider.TryGetParameter<double[]>("hybridCalibration", "CompressionConcept", out var hybridCalibration);
        // hybridEnable is read as a double and later cast to int, which truncates toward zero: 1.0
        // gives 1 and 0.7 gives 0.
        this.valueProvider.TryGetParameter<double>("hybridEnable", "CompressionConcept", out var hybridEnable);
        this.valueProvider.TryGetParameter<double[]>("hybridLeRelCoef", "CompressionConcept", out var hybridLeRelCoef);
        this.valueProvider.TryGetParameter<double[]>("hybridOgleRelMinval", "CompressionConcept", out var hybridOgleRelMinval);
        this.valueProvider.TryGetParameter<double[]>("hybridLeAtkCoef", "CompressionConcept", out var hybridLeAtkCoef);
        this.valueProvider.TryGetParameter<double[]>("hybridOgleAtkMinval", "CompressionConcept", out var hybridOgleAtkMinval);
        this.valueProvider.TryGetParameter<double>("hybridSaturationLower", "CompressionConcept", out var hybridSaturationLower);
        this.valueProvider.TryGetParameter<double>("hybridSaturationUpper", "CompressionConcept", out var hybridSaturationUpper);

        // Same optional gainpath pair as in GetDspTinnitusSettings; a null map stays null after
        // conversion.
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathAlpha", out var gainpathAlpha);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathMap", out var gainpathMap);

        // Generation is fetched again for each nested settings object, so every part carries the
        // provider's current generation value.
        var returnValue = new DspGainPathSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            GainpathAlpha = gainpathAlpha,
            GainpathMap = gainpathMap?.Select(index => (int)index).ToArray(),
            Compressor = new CompressorSettings
            {
                Generation = this.valueProvider.GetGenerationVersion(),
                Abssqr = this.valueProvider.GetParameter<string>("compressorAbssqr", "CompressionConcept"),
                OgleAtkMinval = this.valueProvider.GetParameter<double[]>("compressorOgleAtkMinval", "CompressionConcept"),
                OgleRelMinval = this.valueProvider.GetParameter<double[]>("compressorOgleRelMinval", "CompressionConcept"),
                AudiologicalCalib = this.valueProvider.GetParameter<double[]>("compressorAudiologicalCalib", "CompressionConcept"),
                OgleCalibValue = this.valueProvider.GetParameter<double[]>("compressorOgleCalibValue", "CompressionConcept"),
                Gain = gain,
                AamGain = aamGain,
                AamWeight = aamWeight,
                WsMapmtx = this.valueProvider.GetEsPlatformParameter<double[][]>("compressorWsMapmtx"),
                Map = this.valueProvider.GetEsPlatformParameter<double[]>("compressorMap").Select(index => (int)index).ToArray(),
                LeAtkCoef = this.valueProvider.GetParameter<double[]>("compressorLeAtkCoef", "CompressionConcept"),
                LeRelCoef = this.valueProvider.GetParameter<double[]>("compressorLeRelCoef", "CompressionConcept"),
                HybridLeRelCoef = hybridLeRelCoef,
                HybridOgleRelMinval = hybridOgleRelMinval,
                HybridLeAtkCoef = hybridLeAtkCoef,
                HybridOgleAtkMinval = hybridOgleAtkMinval,
                HybridCalibration = hybridCalibration,
                HybridEnable = (int)hybridEnable,
                HybridSaturationLower = hybridSaturationLower,
                HybridSaturationUpper = hybridSaturationUpper
            },
            Fog = new FullOnGainSettings
            {
                Generation = this.valueProvider.GetGenerationVersion(),
                BuildToHearingLossGain = this.valueProvider.GetParameter<double>("fogBuildToHearingLossGain", "FullOnGainReduction"),
                ReferenceTestGain = oldReferenceTestGain,
                ReferenceTestGain2 = newReferenceTestGain,
                FullOnGain = this.valueProvider.GetParameter<double[]>("fogFullOnGain", "GainControlFullOn"),
                MicPathMaxGain = this.valueProvider.GetParameter<double[]>("fogMicPathMaxGain", "MicPathMaxGain"),
                CorrectionEnable = this.valueProvider.GetParameter<double>("fogCorrectionEnable", "BeamformerDirectionalityPattern") != 0,
                MinCorrection = this.valueProvider.GetEsPlatformParameter<double>("fogMinCorrection")
            },
            Ctrlpath = new CtrlPathSettings
            {
                Generation = this.valueProvider.GetGenerationVersion(),
                Map = this.valueProvider.GetEsPlatformParameter<double[]>("ctrlpathMap").Select(index => (int)index).ToArray()
            },
            Igmax = this.valueProvider.GetParameter<double[]>("igmax", "AntiFeedbackIgMax"),
            InternalMic = internalMic,
            MicPathInputGain = micPathInputGain
        };

        // The check is on the FrequencyLoweringEnable effect, yet the values are read from
        // FrequencyLoweringEnableHF and FrequencyLoweringConfiguration, so both of those must
        // exist whenever the checked effect does.
        if (this.valueProvider.EffectExists("FrequencyLoweringEnable"))
        {
            // Stored as a double flag and mapped with != 0.
            returnValue.FlEnableHF = this.valueProvider.GetParameter<double>("flEnableHF", "FrequencyLoweringEnableHF") != 0;
            // Truncated to int, e.g. 12.0 becomes 12.
            returnValue.FlFcBinOrg = (int)this.valueProvider.GetParameter<double>("flFcBinOrg", "FrequencyLoweringConfiguration");
        }
        else
        {
            // Fallback without frequency lowering: the high-frequency flag defaults to true and
            // the bin to 0.
            returnValue.FlEnableHF = true;
            returnValue.FlFcBinOrg = 0;
        }

        return returnValue;
    }

    /// <summary>
    /// Same assembly as GetDspGainPathSettings, read from the same keys in the same order, with
    /// these differences: GainpathMap goes through ToIntArray, which also keeps null, Igmax is not
    /// set, and three aux-path curves are added from AuxPathVentGain, BassBoost and AuxPathMaxGain.
    /// </summary>
    internal DspGainPathAuxSettings GetDspGainPathAuxSettings(double aamWeight)
    {
        var internalMic = new Dictionary<string, double[]>
        {
            ["OutputCorrection"] = this.valueProvider.GetParameter<double[]>("internalMicOutputCorrection", "MicPathVentGain")
        };
        var gain = new GainSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            Kneepoints = this.valueProvider.GetParameter<double[][]>("compressorGainKneepoints", "CompressionMap"),
            Maxval = this.valueProvider.GetParameter<double[]>("compressorGainMaxval", "CompressionMap"),
            Minval = this.valueProvider.GetParameter<double[]>("compressorGainMinval", "CompressionMap"),
            Values = this.valueProvider.GetParameter<double[][]>("compressorGainValues", "CompressionMap")
        };

        var aamGain = new GainSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            Kneepoints = this.valueProvider.GetParameter<double[][]>("compressorAamGainKneepoints", "AutoAdaptationMap"),
            Maxval = this.valueProvider.GetParameter<double[]>("compressorAamGainMaxval", "AutoAdaptationMap"),
            Minval = this.valueProvider.GetParameter<double[]>("compressorAamGainMinval", "AutoAdaptationMap"),
            Values = this.valueProvider.GetParameter<double[][]>("compressorAamGainValues", "AutoAdaptationMap")
        };

        // As in the main gain path, a missing MicPathInputGain effect yields 0.
        var micPathInputGain = this.valueProvider.EffectExists("MicPathInputGain") ?
            this.valueProvider.GetParameter<double>("micPathInputGain", "MicPathInputGain") : 0;

        // Same either-or rule as the main gain path: the scalar is read only when
        // fogReferenceTestGain2 is not found.
        var oldReferenceTestGain = 0d;
        if (!this.valueProvider.TryGetParameter<double[]>("fogReferenceTestGain2", "GainControlReferenceTest", out var newReferenceTestGain))
        {
            oldReferenceTestGain = this.valueProvider.GetParameter<double>("fogReferenceTestGain", "GainControlReferenceTest");
        }

        // Optional hybrid values; the ignored Try results mean missing entries pass on whatever
        // the provider wrote to the out variables.
        this.valueProvider.TryGetParameter<double[]>("hybridCalibration", "CompressionConcept", out var hybridCalibration);
        this.valueProvider.TryGetParameter<double>("hybridEnable", "CompressionConcept", out var hybridEnable);
        this.valueProvider.TryGetParameter<double[]>("hybridLeRelCoef", "CompressionConcept", out var hybridLeRelCoef);
        this.valueProvider.TryGetParameter<double[]>("hybridOgleRelMinval", "CompressionConcept", out var hybridOgleRelMinval);
        this.valueProvider.TryGetParameter<double[]>("hybridLeAtkCoef", "CompressionConcept", out var hybridLeAtkCoef);
        this.valueProvider.TryGetParameter<double[]>("hybridOgleAtkMinval", "CompressionConcept", out var hybridOgleAtkMinval);
        this.valueProvider.TryGetParameter<double>("hybridSaturationLower", "CompressionConcept", out var hybridSaturationLower);
        this.valueProvider.TryGetParameter<double>("hybridSaturationUpper", "CompressionConcept", out var hybridSaturationUpper);

        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathAlpha", out var gainpathAlpha);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathMap", out var gainpathMap);

        // The aux-specific curves below are read with GetParameter, so their effects are required
        // for this block even though the main gain path does not need them.
        var returnValue = new DspGainPathAuxSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            GainpathAlpha = gainpathAlpha,
            GainpathMap = ToIntArray(gainpathMap),
            Compressor = new CompressorSettings
            {
                Generation = this.valueProvider.GetGenerationVersion(),
                Abssqr = this.valueProvider.GetParameter<string>("compressorAbssqr", "CompressionConcept"),
                OgleAtkMinval = this.valueProvider.GetParameter<double[]>("compressorOgleAtkMinval", "CompressionConcept"),
                OgleRelMinval = this.valueProvider.GetParameter<double[]>("compressorOgleRelMinval", "CompressionConcept"),
                AudiologicalCalib = this.valueProvider.GetParameter<double[]>("compressorAudiologicalCalib", "CompressionConcept"),
                OgleCalibValue = this.valueProvider.GetParameter<double[]>("compressorOgleCalibValue", "CompressionConcept"),
                Gain = gain,
                AamGain = aamGain,
                AamWeight = aamWeight,
                WsMapmtx = this.valueProvider.GetEsPlatformParameter<double[][]>("compressorWsMapmtx"),
                Map = this.valueProvider.GetEsPlatformParameter<double[]>("compressorMap").Select(index => (int)index).ToArray(),
                LeAtkCoef = this.valueProvider.GetParameter<double[]>("compressorLeAtkCoef", "CompressionConcept"),
                LeRelCoef = this.valueProvider.GetParameter<double[]>("compressorLeRelCoef", "CompressionConcept"),
                HybridLeRelCoef = hybridLeRelCoef,
                HybridOgleRelMinval = hybridOgleRelMinval,
                HybridLeAtkCoef = hybridLeAtkCoef,
                HybridOgleAtkMinval = hybridOgleAtkMinval,
                HybridCalibration = hybridCalibration,
                HybridEnable = (int)hybridEnable,
                HybridSaturationLower = hybridSaturationLower,
                HybridSaturationUpper = hybridSaturationUpper
            },
            Fog = new FullOnGainSettings
            {
                Generation = this.valueProvider.GetGenerationVersion(),
                BuildToHearingLossGain = this.valueProvider.GetParameter<double>("fogBuildToHearingLossGain", "FullOnGainReduction"),
                ReferenceTestGain = oldReferenceTestGain,
                ReferenceTestGain2 = newReferenceTestGain,
                FullOnGain = this.valueProvider.GetParameter<double[]>("fogFullOnGain", "GainControlFullOn"),
                MicPathMaxGain = this.valueProvider.GetParameter<double[]>("fogMicPathMaxGain", "MicPathMaxGain"),
                CorrectionEnable = this.valueProvider.GetParameter<double>("fogCorrectionEnable", "BeamformerDirectionalityPattern") != 0,
                MinCorrection = this.valueProvider.GetEsPlatformParameter<double>("fogMinCorrection")
            },
            Ctrlpath = new CtrlPathSettings
            {
                Generation = this.valueProvider.GetGenerationVersion(),
                Map = this.valueProvider.GetEsPlatformParameter<double[]>("ctrlpathMap").Select(index => (int)index).ToArray()
            },
            AuxOutputCorrection = this.valueProvider.GetParameter<double[]>("auxOutputCorrection", "AuxPathVentGain"),
            AuxBassBoost = this.valueProvider.GetParameter<double[]>("auxBassBoost", "BassBoost"),
            AuxPathMaxGain = this.valueProvider.GetParameter<double[]>("auxPathMaxGain", "AuxPathMaxGain"),
            InternalMic = internalMic,
            MicPathInputGain = micPathInputGain
        };

        // Same frequency-lowering fallback as the main gain path: the HF flag is true and the bin
        // is 0 when the FrequencyLoweringEnable effect is missing.
        if (this.valueProvider.EffectExists("FrequencyLoweringEnable"))
        {
            returnValue.FlEnableHF = this.valueProvider.GetParameter<double>("flEnableHF", "FrequencyLoweringEnableHF") != 0;
            returnValue.FlFcBinOrg = (int)this.valueProvider.GetParameter<double>("flFcBinOrg", "FrequencyLoweringConfiguration");
        }
        else
        {
            returnValue.FlEnableHF = true;
            returnValue.FlFcBinOrg = 0;
        }

        return returnValue;
    }

    /// <summary>
    /// Picks one of two MPO settings types and returns it as the base Settings. The
    /// reduced-bandwidth variant is chosen only when the BandwidthControl effect exists and it also
    /// holds sndEnhaBandwidthReduction2; in every other case the standard variant is built.
    /// </summary>
    internal Settings GetDspMpoSettings()
    {
        // The correction dictionary is built before dispatch and handed to whichever builder runs,
        // so both variants receive the same three curves.
        var calibOutputCorrection = new Dictionary<string, double[]>
        {
            { "ReceiverSpeaker", this.valueProvider.GetParameter<double[]>("calibOutputCorrectionReceiverSpeaker", "PowerLevelVariant") },
            { "AcousticsAndVent", this.valueProvider.GetParameter<double[]>("calibOutputCorrectionAcousticsAndVent", "OutputCorrectionAcousticsAndVent") },
            { "EarAnatomy", this.valueProvider.GetParameter<double[]>("calibOutputCorrectionEarAnatomy", "OutputCorrectionEarAnatomy") },
        };
        // && short-circuits, so TryGetParameter is only called when the effect exists; the out
        // variable is definitely assigned only inside the if-branch, which is the only place it is
        // used.
        if (valueProvider.EffectExists("BandwidthControl") &&
            this.valueProvider.TryGetParameter<double[]>(
                "sndEnhaBandwidthReduction2",
                "BandwidthControl",
                out var sndEnhaBandwidthReduction2))
        {
            // Bandwidth-reduction path: the array found by the Try call is passed straight
            // through.
            return GetDspMpo24BwReductionSettings(calibOutputCorrection, sndEnhaBandwidthReduction2);
        }
        // Reached both when BandwidthControl is absent and when it exists without
        // sndEnhaBandwidthReduction2; in the second case the overload takes its BandwidthControl
        // branch.
        return GetDspMpoSettings(calibOutputCorrection);
    }

    /// <summary>
    /// Shared MPO core used by both MPO variants. Only TechValue, Value and Map are required; the
    /// thirteen platform values read above are optional, and index-like arrays are truncated
    /// through ToIntArray, which keeps null as null.
    /// </summary>
    private MpoSettings GetMpoSettings()
    {
        // Try results are ignored, so each missing platform value passes on whatever the provider
        // leaves in its out variable.
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoBsMap", out var mpoBsMap);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoOsStartIdx", out var mpoOsStartIdx);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoOsStopIdx", out var mpoOsStopIdx);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoOgleCalibValue", out var mpoOgleCalibValue);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoOgleRelMinval", out var mpoOgleRelMinval);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoLeAtkCoef", out var mpoLeAtkCoef);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoLeRelCoef", out var mpoLeRelCoef);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoRmsOsStartIdx", out var mpoRmsOsStartIdx);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoRmsOsStopIdx", out var mpoRmsOsStopIdx);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoRmsNoiseOffsetFast", out var mpoRmsNoiseOffsetFast);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoRmsNoiseOffsetSmooth", out var mpoRmsNoiseOffsetSmooth);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoRmsCalibValue", out var mpoRmsCalibValue);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("mpoMaxBandLvlDiff", out var mpoMaxBandLvlDiff);

        // Map is required here because it is read with GetEsPlatformParameter, unlike BsMap and
        // the start and stop index arrays.
        return new MpoSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            TechValue = this.valueProvider.GetParameter<double[]>("mpoTechValue", "PowerLevelVariant"),
            Value = this.valueProvider.GetParameter<double[]>("mpoValue", "MPOClient"),
            Map = ToIntArray(this.valueProvider.GetEsPlatformParameter<double[]>("mpoMap")),
            BsMap = ToIntArray(mpoBsMap),
            OsStartIdx = ToIntArray(mpoOsStartIdx),
            OsStopIdx = ToIntArray(mpoOsStopIdx),
            LeAtkCoef = mpoLeAtkCoef,
            LeRelCoef = mpoLeRelCoef,
            OgleRelMinval = mpoOgleRelMinval,
            OgleCalibValue = mpoOgleCalibValue,
            RmsOsStartIdx = ToIntArray(mpoRmsOsStartIdx),
            RmsOsStopIdx = ToIntArray(mpoRmsOsStopIdx),
            RmsNoiseOffsetFast = mpoRmsNoiseOffsetFast,
            RmsNoiseOffsetSmooth = mpoRmsNoiseOffsetSmooth,
            RmsCalibValue = mpoRmsCalibValue,
            MaxBandLvlDiff = mpoMaxBandLvlDiff
        };
    }

    /// <summary>
    /// Truncates each element toward zero, e.g. [2.9, -1.5] becomes [2, -1]. A null input yields
    /// null instead of an exception, which lets optional arrays pass through; an empty array yields
    /// an empty array.
    /// </summary>
    private int[] ToIntArray(double[] array)
    {
        if (array == null)
        {
            return null;
        }

        return array.Select(d => (int)d).ToArray();
    }

    /// <summary>
    /// Standard MPO variant. Unlike the reduced-bandwidth variant, gainpathMap is required here and
    /// is read with GetEsPlatformParameter, not a Try call.
    /// </summary>
    private Settings GetDspMpoSettings(Dictionary<string, double[]> calibOutputCorrection)
    {
        var returnValue = new DspMpoSettings()
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            GainpathMap = ToIntArray(this.valueProvider.GetEsPlatformParameter<double[]>("gainpathMap")),
            Mpo = GetMpoSettings(),
            CalibOutputCorrection = calibOutputCorrection,
            CtrlpathMap = ToIntArray(this.valueProvider.GetEsPlatformParameter<double[]>("ctrlpathMap"))
        };
        // When BandwidthControl exists, the alpha and enable flag come from that effect and the
        // reduction curve from PowerLevelVariant.
        if (this.valueProvider.EffectExists("BandwidthControl"))
        {
            returnValue.SndEnhaAlphaBwReduction = this.valueProvider.GetParameter<double[]>("sndEnhaAlphaBwReduction", "BandwidthControl");
            // Double flag mapped with != 0.
            returnValue.SndEnhaBwReductionEnable = this.valueProvider.GetParameter<double>("sndEnhaBwReductionEnable", "BandwidthControl") != 0;
            returnValue.SndEnhaBandwidthReduction = this.valueProvider.GetParameter<double[]>("sndEnhaBandwidthReduction", "PowerLevelVariant");
        }
        else
        {
            // Without BandwidthControl the block falls back to platform values: the gainpath alpha
            // doubles as the bandwidth-reduction alpha, the reduction is always enabled, and its
            // curve is the platform sndEnhaBandwidthReduction.
            returnValue.SndEnhaAlphaBwReduction = this.valueProvider.GetEsPlatformParameter<double[]>("gainpathAlpha");
            returnValue.SndEnhaBwReductionEnable = true;
            returnValue.SndEnhaBandwidthReduction = this.valueProvider.GetEsPlatformParameter<double[]>("sndEnhaBandwidthReduction");
        }
        return returnValue;
    }

    /// <summary>
    /// Reduced-bandwidth MPO variant. It takes the correction dictionary and reduction array
    /// already fetched by the dispatcher and adds the shared MPO core, the control-path map and the
    /// optional gainpath pair.
    /// </summary>
    private Settings GetDspMpo24BwReductionSettings(
        Dictionary<string, double[]> calibOutputCorrection,
        double[] sndEnhaBandwidthReduction2)
    {
        // Optional here, unlike the standard variant; a missing map becomes null via ToIntArray
        // when the provider leaves null.
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathAlpha", out var gainpathAlpha);
        this.valueProvider.TryGetEsPlatformParameter<double[]>("gainpathMap", out var gainpathMap);
        return new DspMpo24BwReductionSettings()
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            GainpathMap = ToIntArray(gainpathMap),
            Mpo = GetMpoSettings(),
            CalibOutputCorrection = calibOutputCorrection,
            CtrlpathMap = ToIntArray(this.valueProvider.GetEsPlatformParameter<double[]>("ctrlpathMap")),
            SndEnhaBandwidthReduction2 = sndEnhaBandwidthReduction2,
            GainpathAlpha = gainpathAlpha,
        };
    }

    /// <summary>
    /// Receiver settings are built purely from transformation-model constants resolved against
    /// hipcConfiguration. probeNames is copied as given and stays null when omitted.
    /// </summary>
    internal ReceiverSettings GetReceiverSettings(IReadOnlyDictionary<string, object> hipcConfiguration, string[] probeNames = null)
    {
        return new ReceiverSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            StandardSpecificationFrequencies = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("ASTHI.StandardSpecificationFrequencies", hipcConfiguration),
            MeasurementInputVoltage = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("ASTHI.RecSensInputLevels", hipcConfiguration),
            RecSens = this.valueProvider.TransformationModelProvider.GetConstant<double[][]>("HWIP.RecSens", hipcConfiguration),
            ProbeNames = probeNames
        };
    }

    /// <summary>
    /// Reads the frequency grid, front and rear sensitivity curves and the two scalar normalization
    /// constants, all resolved against the same configuration dictionary.
    /// </summary>
    internal MicrophoneSettings GetMicrophoneSettings(IReadOnlyDictionary<string, object> hipcConfiguration, string[] probeNames = null)
    {
        var standardSpecificationFrequencies = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("ASTHI.StandardSpecificationFrequencies", hipcConfiguration);
        var microphoneSensitivityFront = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.MicrophoneSensitivityFront", hipcConfiguration);
        var microphoneSensitivityRear = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.MicrophoneSensitivityRear", hipcConfiguration);
        var microphoneNormalizationFront = this.valueProvider.TransformationModelProvider.GetConstant<double>("HWIP.MicrophoneNormalizationFront", hipcConfiguration);
        var microphoneNormalizationRear = this.valueProvider.TransformationModelProvider.GetConstant<double>("HWIP.MicrophoneNormalizationRear", hipcConfiguration);

        var returnValue = new MicrophoneSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            StandardSpecificationFrequencies = standardSpecificationFrequencies,
            MicrophoneSensitivityFront = microphoneSensitivityFront,
            MicrophoneSensitivityRear = microphoneSensitivityRear,
            MicrophoneNormalizationFront = microphoneNormalizationFront,
            MicrophoneNormalizationRear = microphoneNormalizationRear,
            ProbeNames = probeNames
        };

        return returnValue;
    }

    /// <summary>
    /// Front-end settings for the two-microphone input. Each of the three hardware responses is
    /// resolved twice, once for the front and once for the rear microphone, and stored as a two-row
    /// jagged array with front at index 0 and rear at index 1.
    /// </summary>
    internal FrontEndSettings GetFrontEndSettings(IReadOnlyDictionary<string, object> hipcConfiguration, string[] probeNames = null)
    {
        // The slow input AGC flag and limit come from the ExtendedDynamicRangeControl effect, not
        // from the transformation model; the flag is mapped with != 0.
        var returnValue = new FrontEndSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            StandardSpecificationFrequencies = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("ASTHI.StandardSpecificationFrequencies", hipcConfiguration),
            InputAgcAttackLevel = this.valueProvider.TransformationModelProvider.GetConstant<double>("HWIP.InputAGCAttackLevel", hipcConfiguration),
            SlowIagcEnable = this.valueProvider.GetParameter<double>("SlowIagcEnable", "ExtendedDynamicRangeControl") != 0,
            SlowGainLimit = this.valueProvider.GetParameter<double>("SlowGainLimit", "ExtendedDynamicRangeControl"),
            AnalogToDigitalConverterSensitivity = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.AnalogToDigitalConverterSensitivity", hipcConfiguration)
        };

        // First tries a single response constant. When it is absent, the "2" key is resolved
        // through the front-microphone selection frame instead.
        if (!this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.ProgrammableGainAmplifierResponse", hipcConfiguration, out var frontProgrammableGainAmplifierResponse))
        {
            frontProgrammableGainAmplifierResponse = GetValueUsingDifferentSelectionFrame(hipcConfiguration, "HWIP.ProgrammableGainAmplifierResponse2", "HWIP.ProgrammableGainAmplifierFrontMicrophoneState", "HWIP.ProgrammableGainAmplifierState");
        }

        // The rear lookup tries the same key as the front one, so when that constant exists both
        // rows come from the same lookup; only the fallback differs, using the rear-microphone
        // selection frame.
        if (!this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.ProgrammableGainAmplifierResponse", hipcConfiguration, out var rearProgrammableGainAmplifierResponse))
        {
            rearProgrammableGainAmplifierResponse = GetValueUsingDifferentSelectionFrame(hipcConfiguration, "HWIP.ProgrammableGainAmplifierResponse2", "HWIP.ProgrammableGainAmplifierRearMicrophoneState", "HWIP.ProgrammableGainAmplifierState");
        }

        // Row order matters to consumers: index 0 is front, index 1 is rear.
        returnValue.ProgrammableGainAmplifierResponse = new double[][]
        {
            frontProgrammableGainAmplifierResponse,
            rearProgrammableGainAmplifierResponse
        };

        // Same front-then-rear fallback scheme for the input lowpass response, with its own state
        // gate.
        if (!this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.InputChannelLowpassResponse", hipcConfiguration, out var frontInputChannelLowpassResponse))
        {
            frontInputChannelLowpassResponse = GetValueUsingDifferentSelectionFrame(hipcConfiguration, "HWIP.InputChannelLowpassResponse2", "HWIP.InputChannelLowpassFrontMicrophoneState", "HWIP.InputChannelLowpassState");
        }

        if (!this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.InputChannelLowpassResponse", hipcConfiguration, out var rearInputChannelLowpassResponse))
        {
            rearInputChannelLowpassResponse = GetValueUsingDifferentSelectionFrame(hipcConfiguration, "HWIP.InputChannelLowpassResponse2", "HWIP.InputChannelLowpassRearMicrophoneState", "HWIP.InputChannelLowpassState");
        }

        returnValue.InputChannelLowPassResponse = new double[][]
        {
            frontInputChannelLowpassResponse,
            rearInputChannelLowpassResponse
        };

        // Same scheme again for the digital DC-cut response.
        if (!this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.InputChannelDigitalDCCutResponse", hipcConfiguration, out var frontInputChannelDigitalDCCutResponse))
        {
            frontInputChannelDigitalDCCutResponse = GetValueUsingDifferentSelectionFrame(hipcConfiguration, "HWIP.InputChannelDigitalDCCutResponse2", "HWIP.InputChannelDigitalDCCutFrontMicrophoneState", "HWIP.InputChannelDigitalDCCutState");
        }

        if (!this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.InputChannelDigitalDCCutResponse", hipcConfiguration, out var rearInputChannelDigitalDCCutResponse))
        {
            rearInputChannelDigitalDCCutResponse = GetValueUsingDifferentSelectionFrame(hipcConfiguration, "HWIP.InputChannelDigitalDCCutResponse2", "HWIP.InputChannelDigitalDCCutRearMicrophoneState", "HWIP.InputChannelDigitalDCCutState");
        }

        returnValue.InputChannelDigitalDCCutResponse = new double[][]
        {
            frontInputChannelDigitalDCCutResponse,
            rearInputChannelDigitalDCCutResponse
        };

        // Probe names are attached after all responses are resolved; a failing lookup above throws
        // before this point.
        returnValue.ProbeNames = probeNames;

        return returnValue;
    }

    /// <summary>
    /// Telecoil counterpart of GetFrontEndSettings with a single input, so each response array has
    /// exactly one row. There is no single-constant first attempt: the amplifier row reads
    /// HWIP.TelecoilAndAmplifierResponse directly, and the lowpass and DC-cut rows always go
    /// through a selection frame.
    /// </summary>
    internal TelecoilFrontEndSettings GetFrontEndTelecoilSettings(IReadOnlyDictionary<string, object> instrument, string[] probeNames = null)
    {
        var returnValue = new TelecoilFrontEndSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            StandardSpecificationFrequencies = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("ASTHI.StandardSpecificationFrequencies", instrument),
            InputAgcAttackLevel = this.valueProvider.TransformationModelProvider.GetConstant<double>("HWIP.InputAGCAttackLevel", instrument),
            SlowIagcEnable = this.valueProvider.GetParameter<double>("SlowIagcEnable", "ExtendedDynamicRangeControl") != 0,
            SlowGainLimit = this.valueProvider.GetParameter<double>("SlowGainLimit", "ExtendedDynamicRangeControl"),
            AnalogToDigitalConverterSensitivity = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.AnalogToDigitalConverterSensitivity", instrument)
        };

        var programmableGainAmplifierResponse = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.TelecoilAndAmplifierResponse", instrument);

        returnValue.ProgrammableGainAmplifierResponse = new double[][]
        {
            programmableGainAmplifierResponse,
        };

        // The lowpass row is resolved with the front-microphone lowpass selection frame.
        var inputChannelLowpassResponse = GetValueUsingDifferentSelectionFrame(instrument, "HWIP.InputChannelLowpassResponse2", "HWIP.InputChannelLowpassFrontMicrophoneState", "HWIP.InputChannelLowpassState");

        returnValue.InputChannelLowPassResponse = new double[][]
        {
            inputChannelLowpassResponse,
        };

        // The DC-cut row uses the telecoil-specific selection frame under the shared DC-cut state
        // gate.
        var inputChannelDigitalDCCutResponse = GetValueUsingDifferentSelectionFrame(instrument, "HWIP.InputChannelDigitalDCCutResponse2", "HWIP.InputChannelDigitalDCCutTelecoilState", "HWIP.InputChannelDigitalDCCutState");

        returnValue.InputChannelDigitalDCCutResponse = new double[][]
        {
            inputChannelDigitalDCCutResponse,
        };

        returnValue.ProbeNames = probeNames;

        return returnValue;
    }

    /// <summary>
    /// Resolves a constant whose value depends on a state: it reads the named selection frame as a
    /// string, then asks for the constant with an extra gate dictionary that maps the gate name to
    /// the gate name, a dot and that frame value. For example, if the frame returns "A" with gate
    /// "HWIP.InputChannelLowpassState", the gate entry's value is
    /// "HWIP.InputChannelLowpassState.A".
    /// </summary>
    private double[] GetValueUsingDifferentSelectionFrame(IReadOnlyDictionary<string, object> instrument, string key, string selectionFrame, string selectionGateName)
    {
        var selectionFrameValue = this.valueProvider.TransformationModelProvider.GetSelectionFrame<string>(selectionFrame, instrument);
        return this.valueProvider.TransformationModelProvider.GetConstant<double[]>(key, instrument, new Dictionary<string, object> { { selectionGateName, selectionGateName + "." + selectionFrameValue } });
    }

    /// <summary>
    /// Back-end settings returned as the base Settings. The interpolation filter, DC-cut and
    /// converter sensitivity constants are required; the gain-boost response is optional, and the
    /// output noise is added only on request.
    /// </summary>
    internal Settings GetBackEndSettings(IReadOnlyDictionary<string, object> instrument, string[] probeNames, bool includeDaNoise = false)
    {
        var returnValue = new BackEndSettings
        {
            Generation = this.valueProvider.GetGenerationVersion(),
            StandardSpecificationFrequencies = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("ASTHI.StandardSpecificationFrequencies", instrument),
            OutputChannelInterpolationFilterResponse = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.OutputChannelInterpolationFilterResponse", instrument),
            OutputChannelDigitalDCCutResponse = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.OutputChannelDigitalDCCutResponse", instrument)
        };

        double[] outputChannelGainBoostResponse;
        // When the gain-boost constant is missing, the property is simply left unset rather than
        // filled with a fallback.
        if (this.valueProvider.TransformationModelProvider.TryGetConstant<double[]>("HWIP.OutputChannelGainBoostResponse", instrument, out outputChannelGainBoostResponse))
        {
            returnValue.OutputChannelGainBoostResponse = outputChannelGainBoostResponse;
        }

        returnValue.DigitalToAnalogConverterSensitivity = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.DigitalToAnalogConverterSensitivity", instrument);

        // The output noise constant is only looked up when includeDaNoise is true, so instruments
        // without it still work with the default false.
        if (includeDaNoise)
        {
            returnValue.DAConverterAndOutputDriverOutputNoise = this.valueProvider.TransformationModelProvider.GetConstant<double[]>("HWIP.DAConverterAndOutputDriverOutputNoise", instrument);
        }

        // probeNames has no default here, so callers must pass it explicitly, even as null.
        returnValue.ProbeNames = probeNames;

        return returnValue;
    }
}
