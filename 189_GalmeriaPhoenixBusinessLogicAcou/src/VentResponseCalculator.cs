/*
 * Computes internal and external vent response spectra for an instrument from constants tables.
 * The public Get methods first return fixed constant curves for open-dome and perceived-open-dome
 * instruments. Otherwise they fall through to the Calculate methods, which read the vent's
 * equivalent diameter, the leak diameter and a response table. CalculateVentResponse then
 * interpolates that table between the two tabulated diameters around an equivalent diameter scaled
 * for vent length. The external path adds an OEG spectrum onto the result.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.PluginApi;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [Export(typeof(VentResponseCalculator), IsSingleton = false)]
    public class VentResponseCalculator
    {
        private readonly IQueryConstantsModel constantsModel;
        private readonly IQueryHipcModel hipcModelService;

        [ImportingConstructor]
        public VentResponseCalculator(IQueryConstantsModel constantsModel, IQueryHipcModel hipcModelService)
        {
            this.constantsModel = constantsModel;
            this.hipcModelService = hipcModelService;
        }

        /// <summary>
        /// Null frequencies fall back to AudiologicalConstants.StandardSpecificationFrequencies.
        /// The open-dome test runs first, so an instrument matching both dome checks gets the
        /// open-dome curve.
        /// </summary>
        public Spectrum GetInternalVentResponse(HipcConfiguration instrument, double ventLength, bool excludeLeak = false,
            double[] standardSpecificationFrequencies = null)
        {
            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            standardSpecificationFrequencies = standardSpecificationFrequencies ?? AudiologicalConstants.StandardSpecificationFrequencies;
            if (instrument.HasOpenDome())
            {
                double[] openDomeResponse = constantsModel.GetConstant<double[]>("ASTHI.OpenDomeResponseInternal", hearingDeviceConfiguration);
                // The constant curve is returned on the standard frequencies as read; ventLength
                // and excludeLeak play no part.
                return new Spectrum { Frequencies = standardSpecificationFrequencies, Values = openDomeResponse };
            }
            if (instrument.HasPerceivedOpenDome())
            {
                double[] openDomeResponse = constantsModel.GetConstant<double[]>("ASTHI.PerceivedOpenDomeResponseInternal", hearingDeviceConfiguration);
                return new Spectrum { Frequencies = standardSpecificationFrequencies, Values = openDomeResponse };
            }

            return CalculateInternalVentResponse(instrument, ventLength, excludeLeak, standardSpecificationFrequencies);
        }

        public Spectrum GetExternalVentResponse(HipcConfiguration instrument, Spectrum oeg, double ventLength,
            double[] standardSpecificationFrequencies = null)
        {
            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            standardSpecificationFrequencies = standardSpecificationFrequencies ?? AudiologicalConstants.StandardSpecificationFrequencies;
            if (instrument.HasOpenDome())
            {
                double[] openDomeResponse = constantsModel.GetConstant<double[]>("ASTHI.OpenDomeResponseExternal", hearingDeviceConfiguration);
                // Here oeg.Values is combined with the constant through Add as given, with no
                // ToFrequencies step; CalculateExternalVentResponse resamples oeg first.
                openDomeResponse = openDomeResponse.Add(oeg.Values);
                return new Spectrum { Frequencies = standardSpecificationFrequencies, Values = openDomeResponse };
            }
            if (instrument.HasPerceivedOpenDome())
            {
                double[] openDomeResponse = constantsModel.GetConstant<double[]>("ASTHI.PerceivedOpenDomeResponseExternal", hearingDeviceConfiguration);
                openDomeResponse = openDomeResponse.Add(oeg.Values);
                return new Spectrum { Frequencies = standardSpecificationFrequencies, Values = openDomeResponse };
            }
            return CalculateExternalVentResponse(instrument, oeg, ventLength, standardSpecificationFrequencies);
        }

        /// <summary>
        /// Uses the internal response table with fixed length, diameter and leak arguments of 21, 1
        /// and 1.4. The result does not depend on the instrument's vent or on any dome check.
        /// </summary>
        public Spectrum GetInternalVentReference(HipcConfiguration instrument)
        {
            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            var ventResponseTable = constantsModel.GetConstant<double[][]>("ASTHI.VentResponseInternal", hearingDeviceConfiguration);
            double[] standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            return this.CalculateVentResponse(instrument, ventResponseTable, 21, 1, 1.4, standardFrequencies);
        }

        internal Spectrum CalculateInternalVentResponse(HipcConfiguration instrument, double ventLength, bool excludeLeak,
            double[] standardSpecificationFrequencies)
        {
            // A null vent is rejected before any constant is read.
            string vent = instrument.Vent();
            if (vent == null)
                throw new InvalidOperationException("Vent cannot be null");

            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            double ventDiameter = hipcModelService.GetHipcPropertyValue<double>(hearingDeviceConfiguration, vent, "HIPC.Vent.EquivalentDiameter");
            double leakDiameter = constantsModel.GetConstant<double>("ASTHI.LeakEquivalentDiameter", hearingDeviceConfiguration);
            double[][] ventResponseTable = constantsModel.GetConstant<double[][]>("ASTHI.VentResponseInternal", hearingDeviceConfiguration);
            // excludeLeak sets the leak diameter to 0, so the equivalent diameter then comes from
            // the vent alone.
            return this.CalculateVentResponse(instrument, ventResponseTable, ventLength, ventDiameter, excludeLeak ? 0 : leakDiameter, standardSpecificationFrequencies);
        }

        internal Spectrum CalculateExternalVentResponse(HipcConfiguration instrument, Spectrum oeg, double ventLength, double[] standardSpecificationFrequencies)
        {
            if (oeg == null)
            {
                throw new ArgumentNullException(nameof(oeg));
            }

            string vent = instrument.Vent();
            if (vent == null)
                throw new InvalidOperationException("Vent cannot be null");

            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            double ventDiameter = hipcModelService.GetHipcPropertyValue<double>(hearingDeviceConfiguration, vent, "HIPC.Vent.EquivalentDiameter");
            double leakDiameter = constantsModel.GetConstant<double>("ASTHI.LeakEquivalentDiameter", hearingDeviceConfiguration);
            // Unlike the internal path, the leak diameter is always included here.
            double[][] ventResponseTable = constantsModel.GetConstant<double[][]>("ASTHI.VentResponseExternal", hearingDeviceConfiguration);

            var ventResponse = this.CalculateVentResponse(instrument, ventResponseTable, ventLength, ventDiameter, leakDiameter, standardSpecificationFrequencies);
            // oeg is resampled onto the vent response frequencies so that values can be summed by
            // index; with an all-zero oeg the result equals the vent response.
            var oegValues = oeg.ToFrequencies(ventResponse.Frequencies).Values.ToArray();

            return new Spectrum()
            {
                Frequencies = ventResponse.Frequencies,
                Values = ventResponse.Values.Select((resp, index) => resp + oegValues[index]).ToArray()
            };
        }

        internal Spectrum CalculateVentResponse(HipcConfiguration instrument, double[][] ventResponseTable, double physicalLength,
            double physicalDiameter, double leakDiameter, double[] standardSpecificationFrequencies)
        {

            // physicalLength is checked against zero through DoubleComparer(10) because it is the
            // divisor of the standard length in the equivalent-diameter formula.
            var comp = new DoubleComparer(10);
            if (ventResponseTable == null)
            {
                throw new ArgumentNullException(nameof(ventResponseTable));
            }

            if (comp.Equals(physicalLength, 0))
            {
                throw new ArgumentException("physical Length is not allowed to be 0");
            }
            var hearingDeviceConfiguration = instrument.ToHearingDeviceConfiguration();
            var standardVentDiameters = constantsModel.GetConstant<double[]>("ASTHI.VentResponseDiameters", hearingDeviceConfiguration);
            var standardVentLength = constantsModel.GetConstant<double>("ASTHI.StandardVentLength", hearingDeviceConfiguration);

            // Vent and leak combine into the diameter of one opening with their summed area, which
            // is then scaled by the square root of the length ratio. Diameters 3 and 4 with
            // standard length 10 give 5 at length 10 and 2.5 at length 40, so a longer vent acts
            // like a narrower one.
            double eqDiameter = Math.Sqrt(Math.Pow(physicalDiameter, 2) + Math.Pow(leakDiameter, 2)) * Math.Sqrt(standardVentLength / physicalLength);
            // The low index is the last tabulated diameter not above eqDiameter; below the first
            // entry FindIndex gives 0 and the index clamps to 0, and when none is larger the
            // last two entries are used.
            int firstLargerIndex = standardVentDiameters.ToList().FindIndex(vd => vd > eqDiameter);
            // With tabulated diameters [1, 2, 3]: eqDiameter 2.5 finds index 2, so rows 1 and 2
            // are used. A value of 0.5 finds index 0 and clamps to rows 0 and 1, and 4 finds none
            // and uses rows 1 and 2. At least two tabulated diameters are required.
            int ventIndexLow = firstLargerIndex < 0 ? standardVentDiameters.Length - 2 : Math.Max(0, firstLargerIndex - 1);
            int ventIndexHigh = ventIndexLow + 1;

            // Rows of ventResponseTable follow the order of standardVentDiameters, one response
            // row per diameter; Zip below pairs values only up to the shorter of the two rows.
            double[] ventResponseLowDia = ventResponseTable[ventIndexLow];
            double[] ventResponseHighDia = ventResponseTable[ventIndexHigh];
            // Each frequency is interpolated linearly between the two diameter rows; below the
            // tabulated range the first two rows, and above it the last two rows, are extrapolated.
            return new Spectrum
            {
                Frequencies = standardSpecificationFrequencies,
                Values = ventResponseLowDia.Zip(ventResponseHighDia,
                    (low, high) => MathLib.LinearInterpolate(standardVentDiameters[ventIndexLow], low, standardVentDiameters[ventIndexHigh], high, eqDiameter)).ToArray()
            };
        }
    }
}
