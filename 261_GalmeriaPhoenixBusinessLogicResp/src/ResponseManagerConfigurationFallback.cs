/*
 * Supplies a fixed IResponseManagerConfiguration that
 * ResponseManagerConfigurationFactory.CreateConfiguration returns when building the XML-based
 * configuration throws, so the response manager still gets a usable configuration. Every member
 * ignores its arguments and returns a constant, a literal list or a freshly constructed object, so
 * results never vary by instrument, program template, curve, stimulus or response type. The
 * expression-bodied list properties and the octave method build a new collection on each access,
 * so a caller that changes a returned list does not affect later calls. DefaultFrequencies is an
 * ascending list of 161 values from 100 to 10000, with 1000 at index 80.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A <see cref="IResponseManagerConfiguration"/> fallback implementation.
    /// </summary>
    internal class ResponseManagerConfigurationFallback : IResponseManagerConfiguration
    {
        #region IResponseManagerConfiguration

        /// <inheritdoc />
        public IReadOnlyList<double> DefaultFrequencies => new[]
                                                           {
                                                               100.000,
                                                               102.9200,
                                                               105.9300,
                                                               109.0200,
                                                               112.2000,
                                                               115.4800,
                                                               118.8500,
                                                               122.3200,
                                                               125.8900,
                                                               129.5700,
                                                               133.3500,
                                                               137.2500,
                                                               141.2500,
                                                               145.3800,
                                                               149.6200,
                                                               153.9900,
                                                               158.4900,
                                                               163.1200,
                                                               167.8800,
                                                               172.7800,
                                                               177.8300,
                                                               183.0200,
                                                               188.3600,
                                                               193.8700,
                                                               199.5300,
                                                               205.3500,
                                                               211.3500,
                                                               217.5200,
                                                               223.8700,
                                                               230.4100,
                                                               237.1400,
                                                               244.0600,
                                                               251.1900,
                                                               258.5200,
                                                               266.0700,
                                                               273.8400,
                                                               281.8400,
                                                               290.0700,
                                                               298.5400,
                                                               307.2600,
                                                               316.2300,
                                                               325.4600,
                                                               334.9700,
                                                               344.7500,
                                                               354.8100,
                                                               365.1700,
                                                               375.8400,
                                                               386.8100,
                                                               398.1100,
                                                               409.7300,
                                                               421.7000,
                                                               434.0100,
                                                               446.6800,
                                                               459.7300,
                                                               473.1500,
                                                               486.9700,
                                                               501.1900,
                                                               515.8200,
                                                               530.8800,
                                                               546.3900,
                                                               562.3400,
                                                               578.7600,
                                                               595.6600,
                                                               613.0600,
                                                               630.9600,
                                                               649.3800,
                                                               668.3400,
                                                               687.8600,
                                                               707.9500,
                                                               728.6200,
                                                               749.8900,
                                                               771.7900,
                                                               794.3300,
                                                               817.5200,
                                                               841.4000,
                                                               865.9600,
                                                               891.2500,
                                                               917.2800,
                                                               944.0600,
                                                               971.6300,
                                                               1000.000,
                                                               1029.2000,
                                                               1059.3000,
                                                               1090.2000,
                                                               1122.0000,
                                                               1154.8000,
                                                               1188.5000,
                                                               1223.2000,
                                                               1258.9000,
                                                               1295.7000,
                                                               1333.5000,
                                                               1372.5000,
                                                               1412.5000,
                                                               1453.8000,
                                                               1496.2000,
                                                               1539.9000,
                                                               1584.9000,
                                                               1631.2000,
                                                               1678.8000,
                                                               1727.8000,
                                                               1778.3000,
                                                               1830.2000,
                                                               1883.6000,
                                                               1938.7000,
                                                               1995.3000,
                                                               2053.5000,
                                                               2113.5000,
                                                               2175.2000,
                                                               2238.7000,
                                                               2304.1000,
                                                               2371.4000,
                                                               2440.6000,
                                                               2511.9000,
                                                               2585.2000,
                                                               2660.7000,
                                                               2738.4000,
                                                               2818.4000,
                                                               2900.7000,
                                                               2985.4000,
                                                               3072.6000,
                                                               3162.3000,
                                                               3254.6000,
                                                               3349.7000,
                                                               3447.5000,
                                                               3548.1000,
                                                               3651.7000,
                                                               3758.4000,
                                                               3868.1000,
                                                               3981.1000,
                                                               4097.3000,
                                                               4217.0000,
                                                               4340.1000,
                                                               4466.8000,
                                                               4597.3000,
                                                               4731.5000,
                                                               4869.7000,
                                                               5011.9000,
                                                               5158.2000,
                                                               5308.8000,
                                                               5463.9000,
                                                               5623.4000,
                                                               5787.6000,
                                                               5956.6000,
                                                               6130.6000,
                                                               6309.6000,
                                                               6493.8000,
                                                               6683.4000,
                                                               6878.6000,
                                                               7079.5000,
                                                               7286.2000,
                                                               7498.9000,
                                                               7717.9000,
                                                               7943.3000,
                                                               8175.2000,
                                                               8414.0000,
                                                               8659.6000,
                                                               8912.5000,
                                                               9172.8000,
                                                               9440.6000,
                                                               9716.3000,
                                                               10000.000
                                                           };

        /// <inheritdoc />
        public IReadOnlyList<double> AudiologicalFrequencies => new[] { 1000.0000, 2000.0000, 4444.0000, 5555.0000 }.ToList();
        #endregion

        #region IResponseCurveProvider

        /// <inheritdoc />
        public SupportedResponseCurves GetSupportedResponseCurves()
        {
            // Creates a new SupportedResponseCurves with whatever its parameterless constructor
            // sets, adding nothing from configuration data. Each call returns a separate instance,
            // so a caller that fills or changes the returned object does not change what later
            // calls see. The result is the same as the two-argument overload below.
            return new SupportedResponseCurves();
        }

        /// <inheritdoc />
        public SupportedResponseCurves GetSupportedResponseCurves(HipcConfiguration instrument, String programTemplate)
        {
            // Neither instrument nor programTemplate is read, so a null or unknown instrument or
            // template causes no error here. Every combination therefore yields the same newly
            // constructed SupportedResponseCurves as the parameterless overload. Callers that look
            // up curves per instrument get no instrument-specific difference from this fallback.
            return new SupportedResponseCurves();
        }

        /// <inheritdoc />
        public Double? GetPredefinedLevel(CurveType cT, ResponseMetaType rMT, StimuliType sT, ResponseType rT)
        {
            // Returns the same non-null constant for every combination of curve type, meta type,
            // stimuli type and response type, including Undefined values. Callers that treat a
            // null result as no predefined level will therefore always receive a level from this
            // fallback, even for combinations that a loaded configuration might not define.
            return 92.2222;
        }

        /// <inheritdoc />
        public AcousticalUnit GetAcousticalUnit(ResponseType resType)
        {
            // resType is not inspected, so every response type maps to AcousticalUnit.Undefined.
            // Any caller that chooses a unit conversion or label by this result takes its
            // Undefined path for all types while the fallback is active.
            return AcousticalUnit.Undefined;
        }

        /// <inheritdoc />
        public ResponseMetaType GetResponseMetaType(ResponseType resType)
        {
            // Like the unit lookup above, every response type maps to ResponseMetaType.Undefined.
            // That value can then be passed on to GetPredefinedLevel, which ignores it and still
            // returns its constant.
            return ResponseMetaType.Undefined;
        }
        #endregion

        #region ISimulationEnvironmentTypeProvider

        /// <inheritdoc />
        public SimulationEnvironmentType GetSimulationEnvironmentType(ResponseType resType)
        {
            // resType is ignored and SimulationEnvironmentType.Undefined is returned for all
            // response types. Code that needs a specific environment cannot obtain one through
            // this lookup and must pass it explicitly, as GetFittedOSPL90 does with
            // LongTimeAveragedHoldingChamberOutput.
            return SimulationEnvironmentType.Undefined;
        }

        #endregion

        #region IConvertFrequencyScale

        /// <inheritdoc />
        public double[] Get3rdOctaveCenterFreq(HipcConfiguration instrumentKey)
        {
            // Returns 21 ascending values from 100 to 10000, the same for any instrumentKey,
            // including null. Each value equals every eighth entry of DefaultFrequencies (indexes
            // 0, 8, 16 through 160), written to three decimals instead of two; for example index 8
            // there is 125.89 and here it is 125.893. The leading 100 is an int literal, but the
            // array type is inferred as double[], so it becomes 100.0. A new array is built on
            // each call.
            return new[]
                   {
                       100,
                       125.893,
                       158.489,
                       199.526,
                       251.189,
                       316.228,
                       398.107,
                       501.187,
                       630.957,
                       794.328,
                       1000.00,
                       1258.925,
                       1584.893,
                       1995.262,
                       2511.886,
                       3162.278,
                       3981.072,
                       5011.872,
                       6309.573,
                       7943.282,
                       10000.00
                   };
        }

        /// <inheritdoc />
        public double Get24thOctaveCorrectionFactor(HipcConfiguration instrumentKey)
        {
            // Returns one fixed factor for any instrumentKey, including null, with no lookup and
            // no computation from the frequency lists in this class. Callers that scale or correct
            // values per instrument get the same factor for every instrument while the fallback is
            // in use.
            return 0.0288821362973363;
        }

        /// <inheritdoc />
        public double Get3rdOctaveUpperFreqFactor(HipcConfiguration instrumentKey)
        {
            // Like the correction factor above, a single constant is returned regardless of
            // instrumentKey. Both octave factors and the center frequency list are independent of
            // each other here, so changing one literal does not update the others.
            return 1.12201845430196;
        }

        #endregion
    }
}
