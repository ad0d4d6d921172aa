/*
 * Supplies a complete IResponseEngineConfiguration made only of fixed values; it is used when the
 * XML-based configuration cannot be created. Every member ignores its instrument, program and
 * rationale arguments and answers from constants or from the stimulus type alone. The
 * expression-bodied properties build a new array, list or object on each read, so a change a
 * caller makes to one result does not carry over to the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal class ResponseEngineConfigurationFallback : IResponseEngineConfiguration
    {
        /// <summary>
        /// Ascending grid from 100.0 to 10000.0, the same limits that GetFrequencyRange returns.
        /// </summary>
        public IReadOnlyList<double> DefaultFrequencies => new[] {
                    100.0, 102.92, 105.93, 109.02, 112.2, 115.48, 118.85, 122.32, 125.89, 129.57, 133.35,
                    137.25, 141.25, 145.38, 149.62, 153.99, 158.49, 163.12, 167.88, 172.78, 177.83, 183.02,
                    188.36, 193.87, 199.53, 205.35, 211.35, 217.52, 223.87, 230.41, 237.14, 244.06, 251.19,
                    258.52, 266.07, 273.84, 281.84, 290.07, 298.54, 307.26, 316.23, 325.46, 334.97, 344.75,
                    354.81, 365.17, 375.84, 386.81, 398.11, 409.73, 421.7, 434.01, 446.68, 459.73, 473.15,
                    486.97, 501.19, 515.82, 530.88, 546.39, 562.34, 578.76, 595.66, 613.06, 630.96, 649.38,
                    668.34, 687.86, 707.95, 728.62, 749.89, 771.79, 794.33, 817.52, 841.4, 865.96, 891.25,
                    917.28, 944.06, 971.63, 1000.0, 1029.2, 1059.3, 1090.2, 1122.0, 1154.8, 1188.5,
                    1223.2, 1258.9, 1295.7, 1333.5, 1372.5, 1412.5, 1453.8, 1496.2, 1539.9, 1584.9,
                    1631.2, 1678.8, 1727.8, 1778.3, 1830.2, 1883.6, 1938.7, 1995.3, 2053.5, 2113.5,
                    2175.2, 2238.7, 2304.1, 2371.4, 2440.6, 2511.9, 2585.2, 2660.7, 2738.4, 2818.4,
                    2900.7, 2985.4, 3072.6, 3162.3, 3254.6, 3349.7, 3447.5, 3548.1, 3651.7, 3758.4,
                    3868.1, 3981.1, 4097.3, 4217.0, 4340.1, 4466.8, 4597.3, 4731.5, 4869.7, 5011.9,
                    5158.2, 5308.8, 5463.9, 5623.4, 5787.6, 5956.6, 6130.6, 6309.6, 6493.8, 6683.4,
                    6878.6, 7079.5, 7286.2, 7498.9, 7717.9, 7943.3, 8175.2, 8414.0, 8659.6, 8912.5,
                    9172.8, 9440.6, 9716.3, 10000.0
        };

        #region new interface members

        /// <summary>
        /// Twenty-five input levels from 0 to 120 in steps of 5.
        /// </summary>
        public IReadOnlyList<double> DefaultInputLevelGrid => new[] { 0.0, 5.0, 10.0, 15.0, 20.0, 25.0, 30.0, 35.0, 40.0, 45.0, 50.0, 55.0, 60.0, 65.0, 70.0, 75.0, 80.0, 85.0, 90.0, 95.0, 100.0, 105.0, 110.0, 115.0, 120.0 };

        /// <summary>
        /// Five calculator names, returned as a new list on each read.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<string> CurveCalculatorNames => new List<string>()
        {
            "InstrumentResponseCalculator",
            "InstrumentResponseLimitCalculator",
            "InstrumentFeedbackLimitCalculator",
            "TargetResponseCalculator",
            "DummyResponseCalculator"
        };

        /// <summary>
        /// The array is copied into a List, which satisfies IReadOnlyList&lt;double&gt;.
        /// </summary>
        public IReadOnlyList<double> AudiologicalFrequencies => new double[] { 1000,  2000, 4444, 5555}.ToList();

        /// <summary>
        /// Returns the hard-coded values of FrequencyLowering.Default on every read; no XML is
        /// parsed.
        /// </summary>
        public FrequencyLowering FrequencyLowering => FrequencyLowering.Default();

        public Spectrum GetBroadbandSpectrum(StimuliType stimuliType, HipcConfiguration instrument) => new Spectrum();

        public InputSource GetProgramBasedInputSource(HipcConfiguration hipcConfiguration, string programTemplate) => InputSource.Ch1;

        /// <summary>
        /// Returns the same fixed level for every combination of curve, response and stimulus type,
        /// and always reports it as not an offset level.
        /// </summary>
        public double? GetPredefinedLevel(CurveType cT, ResponseMetaType rMT, StimuliType sT, out bool isOffsetLevel)
        {
            isOffsetLevel = false;
            return 92.2222;
        }           

        public System.Collections.Generic.Dictionary<CurveType, int> SmoothingConfig => new Dictionary<CurveType, int>();

        /// <summary>
        /// True only for StimuliType.Undefined; NeedsTargetShaping below gives the opposite answer
        /// for the same stimulus type.
        /// </summary>
        public bool CanModifyBroadBandGrid(StimuliType stimuliType, CurveType curveType, ResponseMetaType responseMetaType)
        {
            if (stimuliType == StimuliType.Undefined)
            {
                return true;
            }
            else
            {
                return false;
            }
        }   
        
        /// <summary>
        /// Twenty-one fixed center frequencies from 100.0 to 10000.0, the same for every instrument
        /// and returned as a new array on each call.
        /// </summary>
        public double[] Get3rdOctaveCenterFreq(HipcConfiguration hipcConfiguration)
        {
            return new double[] {
                100.0, 125.893, 158.489, 199.526, 251.189, 316.228, 398.107, 501.187, 630.957, 794.328, 1000.0,
                1258.925, 1584.893, 1995.262, 2511.886, 3162.278, 3981.072, 5011.872, 6309.573, 7943.282, 10000.0
            };
        }
        #endregion

        /// <summary>
        /// This getter and Get3rdOctaveUpperFreqFactor both return a constant, whatever instrument
        /// is passed.
        /// </summary>
        public double Get24thOctaveCorrectionFactor(HipcConfiguration instrumentKey)
        {
            double VentoLowerCenterFrequencyFactorSquare24th = 0.0288821362973363;
            return VentoLowerCenterFrequencyFactorSquare24th;
        }

        public double Get3rdOctaveUpperFreqFactor(HipcConfiguration instrumentKey)
        {
            double factor_24Oktave = 1.12201845430196;
            return factor_24Oktave;
        }

        public bool NeedsTargetShaping(HipcConfiguration instrument, StimuliType stimulusType)
        {
            return stimulusType != StimuliType.Undefined;
        }

        /// <summary>
        /// Returns false and sets both names to UndefinedName, so callers get no acoustical result
        /// names from this configuration.
        /// </summary>
        public bool GetAcousticalResultName(ResponseMetaType responseMetaType, CurveType curveType, out AcousticalTransferFunctionName gainName, out AcousticalSignalName outputName)
        {
            gainName = AcousticalTransferFunctionName.UndefinedName;
            outputName = AcousticalSignalName.UndefinedName;
            return false;
        }

        /// <summary>
        /// Returns the plain SmoothingData base with type Undefined, never a
        /// SmoothingDataMovingAverage; SmoothingConfig above is also empty.
        /// </summary>
        public SmoothingData GetSmoothingConfiguration(ResponseMetaType responseMetaType, CurveType curveType)
        {
            return new SmoothingData { Type = SmoothingType.Undefined };
        }

        public ChangeKneepointType GetChangeKneepointType(HipcConfiguration instrument, string rationaleName)
        {
            return ChangeKneepointType.NoChange;
        }

        /// <summary>
        /// The same 100 to 10000 range is returned for every combination of arguments.
        /// </summary>
        public FrequencyRange GetFrequencyRange(ResponseType responseType, CurveType curveType, StimuliType stimuliType, string rationaleName)
        {
            return new FrequencyRange { LowerLimit = 100, UpperLimit = 10000 };
        }
    }
}
