/*
 * Supplies the response engine's settings: default frequency and input level grids, calculator
 * names, audiological frequencies and smoothing. It also has lookups keyed by instrument
 * configuration, stimulus, curve and response kind that return spectra, levels, octave factors,
 * result names, kneepoint handling and frequency ranges.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal interface IResponseEngineConfiguration
    {
        #region Public Properties

        IReadOnlyList<double> DefaultFrequencies { get; }

        IReadOnlyList<double> DefaultInputLevelGrid { get; }

        IReadOnlyList<string> CurveCalculatorNames { get; }

        IReadOnlyList<double> AudiologicalFrequencies { get; }

        FrequencyLowering FrequencyLowering { get; }
        /// <summary>
        /// Maps each curve type to an integer setting.
        /// </summary>
        Dictionary<CurveType, int> SmoothingConfig { get; }

        #endregion Public Properties

        #region Public Methods

        Spectrum GetBroadbandSpectrum(StimuliType stimuliType, HipcConfiguration instrument);

        InputSource GetProgramBasedInputSource(HipcConfiguration hipcConfiguration, string programTemplate);

        /// <summary>
        /// The level is nullable, and the isOffsetLevel flag comes back from the same call as an
        /// out parameter.
        /// </summary>
        double? GetPredefinedLevel(CurveType cT, ResponseMetaType rMT, StimuliType sT, out bool isOffsetLevel);

        bool CanModifyBroadBandGrid(StimuliType stimuliType, CurveType curveType, ResponseMetaType responseMetaType);

        double[] Get3rdOctaveCenterFreq(HipcConfiguration instrumentKey);

        double Get24thOctaveCorrectionFactor(HipcConfiguration instrumentKey);

        double Get3rdOctaveUpperFreqFactor(HipcConfiguration instrumentKey);

        bool NeedsTargetShaping(HipcConfiguration instrument, StimuliType stimulusType);

        /// <summary>
        /// Returns a bool along with both names as out parameters, so a caller can check the bool
        /// before it uses them.
        /// </summary>
        bool GetAcousticalResultName(ResponseMetaType responseMetaType, CurveType curveType,
            out AcousticalTransferFunctionName gainName, out AcousticalSignalName outputName);

        SmoothingData GetSmoothingConfiguration(ResponseMetaType responseMetaType, CurveType curveType);

        /// <summary>
        /// Picks the kneepoint handling from the instrument configuration and the rationale name.
        /// </summary>
        ChangeKneepointType GetChangeKneepointType(HipcConfiguration instrument, string rationaleName);
        FrequencyRange GetFrequencyRange(ResponseType responseType, CurveType curveType, StimuliType stimuliType, string rationaleName);
        #endregion Public Methods
    }
}
