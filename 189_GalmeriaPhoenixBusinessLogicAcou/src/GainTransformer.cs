/*
 * Converts each stIG spectrum, paired with an input level spectrum, into a result spectrum on one
 * center-frequency grid, taking real-ear and vent effects into account. TransformStIG2PIG first
 * validates its inputs. It then loads the grid and resamples the adult open-ear gain, REUGD and
 * corrected RECDD onto it. For each level, StIG2InSituOut power-adds a device path and a vent
 * path, and TransformStIG2PIG then strips the input level, open-ear gain and REUGD from that sum.
 * When the StIG2PIG sensor is enabled, intermediate values are logged, some as bracketed number
 * lists. The export is a singleton, so fields hold only read-only dependencies and no per-call
 * state.
 */
using System;
using System.Linq;
using System.Text;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [Export(new Type[] { typeof(IGainTransformer) }, IsSingleton = true)]
    internal class GainTransformer : IGainTransformer, ILoggable
    {
        private readonly IQueryConstantsModel constantsModel;

        private readonly VentResponseCalculator ventResponseCalculator;

        public string HearingDeviceType => "HIPC.HearingDeviceType.HI";

        // This dependency is optional. When no logger is supplied, the field is null, Logging
        // returns null and SensorToMatlabInput writes nothing.
        private readonly Lazy<ILogging<GainTransformer>> logging;

        public ILogging Logging => logging?.Value;

        private readonly IRealEarEngine realEarEngine;

        private readonly IQueryRealEarConstants queryRealEarConstants;

        // This is the same text as the sensor name that the methods below pass as a literal to
        // IsSensorEnabled and Sensor.
        private const string Sensor = "StIG2PIG";

        private const string ASTHI_AgeInMonths = "ASTHI.AgeInMonths";

        private const string ASTHI_OEG0Deg = "ASTHI.OEG0Deg";

        private const string ASTHI_VentLength = "ASTHI.VentLength";

        // This is the key for the center-frequency grid onto which every spectrum is resampled.
        // TransformStIG2PIG passes the same key as a literal.
        private const string ASTHI_FittingCenterFrequencies = "ASTHI.GainMPOInterfaceCenterFrequencies";

        [ImportingConstructor]
        public GainTransformer(IQueryConstantsModel constantsModel, VentResponseCalculator ventResponseCalculator, IRealEarEngine realEarEngine, IQueryRealEarConstants queryRealEarConstants, [Instance(IsOptional = true)] Lazy<ILogging<GainTransformer>> logging = null)
        {
            this.constantsModel = constantsModel;
            this.ventResponseCalculator = ventResponseCalculator;
            this.realEarEngine = realEarEngine;
            this.queryRealEarConstants = queryRealEarConstants;
            this.logging = logging;
        }

        // Returns one spectrum per input level, where index j pairs stIG[j] with inputLevel[j].
        // realEarData and gender are not checked here; they are passed on to the real-ear engine
        // as given.
        public Spectrum[] TransformStIG2PIG(HipcConfiguration instrument, Spectrum[] stIG, Spectrum[] inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName)
        {
            // Checks run in this order, so a null array is reported before an empty or mismatched
            // one. An age of 0 is accepted.
            if (instrument is null)
            {
                throw new ArgumentNullException("instrument");
            }
            if (stIG == null)
            {
                throw new ArgumentNullException("stIG");
            }
            if (inputLevel == null)
            {
                throw new ArgumentNullException("inputLevel");
            }
            if (ageInMonths < 0)
            {
                throw new InvalidOperationException("Clients age in months can't be less than 0, except you invented a time machine");
            }
            if (string.IsNullOrEmpty(fittingRationaleName))
            {
                throw new ArgumentNullException("fittingRationaleName");
            }
            if (stIG.Length < 1)
            {
                throw new InvalidOperationException("stIG input parameter array length is < 1");
            }
            if (inputLevel.Length < 1)
            {
                throw new InvalidOperationException("inputLevel input parameter array length is < 1");
            }
            if (stIG.Length != inputLevel.Length)
            {
                throw new InvalidOperationException("Input parameter arrays: stIG and inputLevel arrays are different in length");
            }
            // Only each spectrum's own Values and Frequencies lengths must agree. Spectra may use
            // different grids, because each one is resampled onto the center frequencies below.
            for (int i = 0; i < stIG.Length; i++)
            {
                if (stIG[i].Values.Length != stIG[i].Frequencies.Length)
                {
                    throw new InvalidOperationException("Input parameter spectrum: The stIG arrays are different in length between Values and Frequencies");
                }
                if (inputLevel[i].Values.Length != inputLevel[i].Frequencies.Length)
                {
                    throw new InvalidOperationException("Input parameter spectrum: The inputLevel arrays are different in length between Values and Frequencies");
                }
            }

            // The flag is read once and gates every log in this call. StIG2InSituOut reads it
            // again for its own logs.
            bool isSensorEnabled = ((ISensorLogging)this.Log()).IsSensorEnabled("StIG2PIG");
            if (isSensorEnabled)
            {
                ((ISensorLogging)this.Log()).Sensor<HipcConfiguration>(instrument, "StIG2PIG", "Hipc instrument, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<Spectrum[]>(stIG, "StIG2PIG", "Spectrum stIG, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<Spectrum[]>(inputLevel, "StIG2PIG", "Spectrum inputLevel, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<RealEarData>(realEarData, "StIG2PIG", "RealEarData realEarData, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<int>(ageInMonths, "StIG2PIG", "int ageInMonths, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<string>(gender.ToString(), "StIG2PIG", "GenderId gender, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
            }
            var result = new Spectrum[inputLevel.Length];
            HearingDeviceConfiguration deviceConfiguration = instrument.ToHearingDeviceConfiguration();
            // The grid depends on the device configuration derived from the instrument. Every
            // spectrum combined below is brought onto it so that the element-wise Add and Subtract
            // line up.
            double[] centerFrequencies = this.constantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", deviceConfiguration);
            if (isSensorEnabled)
            {
                this.SensorToMatlabInput(centerFrequencies, "Spectrum centerFrequencies for ASTHI.GainMPOInterfaceCenterFrequencies, received from ConstModSrvc, TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<double[]>(centerFrequencies, "StIG2PIG", "Spectrum centerFrequencies for ASTHI.GainMPOInterfaceCenterFrequencies, received from ConstModSrvc, TransformStIG2PIG(1) in AcousticalTransformationEngine");
            }
            // The open-ear gain table comes from the real-ear constants as a jagged array. It is
            // turned into a Spectrum and then resampled onto the grid.
            Spectrum oegAdult = SpectrumExtensions.ToFrequencies(this.queryRealEarConstants.GetConstant<double[][]>("ASTHI.OEG0Deg", 840).ToSpectrum(), centerFrequencies);
            // REUGD and corrected RECDD do not depend on the input level, so they are computed
            // once, before the per-level loop.
            Spectrum reugd = SpectrumExtensions.ToFrequencies(this.realEarEngine.GetREUGD(instrument, realEarData, ageInMonths, fittingRationaleName), centerFrequencies);
            if (isSensorEnabled)
            {
                this.SensorToMatlabInput(oegAdult, "Spectrum oegStandardAdult0Deg for ASTHI.OEG0Deg, received from ConstModSrvc, TransformStIG2PIG(1) in AcousticalTransformationEngine");
                this.SensorToMatlabInput(reugd, "Spectrum recdd, calculated in TransformStIG2PIG(1) by the AudiogramProcessingEngine");
                ((ISensorLogging)this.Log()).Sensor<Spectrum>(oegAdult, "StIG2PIG", "Spectrum oegStandardAdult0Deg for ASTHI.OEG0Deg, received from ConstModSrvc, TransformStIG2PIG(1) in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<Spectrum>(reugd, "StIG2PIG", "Spectrum oegd, in TransformStIG2PIG(1) by the AudiogramProcessingEngine");
            }
            Spectrum correctedRecdd = SpectrumExtensions.ToFrequencies(this.realEarEngine.GetCorrectedRECDD(instrument, realEarData, ageInMonths, gender, fittingRationaleName), centerFrequencies);
            if (isSensorEnabled)
            {
                this.SensorToMatlabInput(correctedRecdd, "Spectrum CorrectedRECDD, calculated in TransformStIG2PIG(1) by the AudiogramProcessingEngine");
            }
            for (int j = 0; j < inputLevel.Length; j++)
            {
                Spectrum inputLevelOnGrid = inputLevel[j].ToFrequencies(centerFrequencies);
                Spectrum stIGOnGrid = stIG[j].ToFrequencies(centerFrequencies);
                if (isSensorEnabled)
                {
                    // These log the spectra as passed in, not the resampled inputLevelOnGrid and
                    // stIGOnGrid.
                    this.SensorToMatlabInput(stIG[j], "Spectrum stIG, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                    this.SensorToMatlabInput(inputLevel[j], "Spectrum inputLevel, handed over to TransformStIG2PIG(1) in AcousticalTransformationEngine");
                }
                Spectrum inSituOutput = this.StIG2InSituOut(instrument, stIGOnGrid, inputLevelOnGrid, oegAdult, correctedRecdd, ageInMonths, centerFrequencies);
                // Removes the input level, adult open-ear gain and REUGD from the in-situ output,
                // all in dB. For example, at one frequency an output of 80, input of 65, open-ear
                // gain of 2 and REUGD of 5 gives 80 - 65 - 2 - 5 = 8.
                inSituOutput = inSituOutput.Subtract(inputLevelOnGrid);
                inSituOutput = inSituOutput.Subtract(oegAdult);
                result[j] = inSituOutput.Subtract(reugd);
                if (isSensorEnabled)
                {
                    ((ISensorLogging)this.Log()).Sensor<Spectrum>(result[j], "StIG2PIG", "Spectrum pIgSpectrum, output of TransformStIG2PIG(1) in AcousticalTransformationEngine");
                }
            }
            return result;
        }

        // Estimates the in-situ output level as the power sum of sound through the device and
        // sound through the vent. The result is placed on centerFrequencies.
        private Spectrum StIG2InSituOut(HipcConfiguration instrument, Spectrum stIG, Spectrum inputLevel, Spectrum oegAdult, Spectrum recdd, int ageInMonths, double[] centerFrequencies)
        {
            // The vent length constant is chosen by the client's age through a single integer
            // selection gate.
            SelectionGate[] selectionGates = new SelectionGate[1];
            SelectionGateInt ageInMonthsGate = new SelectionGateInt
            {
                Name = ASTHI_AgeInMonths,
                Value = ageInMonths
            };
            selectionGates[0] = ageInMonthsGate;
            double ventLength = this.constantsModel.GetConstant<double>(ASTHI_VentLength, instrument.ToHearingDeviceConfiguration(), selectionGates);
            double[] standardSpecificationFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            // Vent responses are computed on the standard specification frequencies. The open-ear
            // gain is therefore resampled there first, and both responses are resampled back onto
            // the grid afterwards.
            Spectrum oegAdultStandardFrequencies = oegAdult.ToFrequencies(standardSpecificationFrequencies);
            Spectrum externalVentResponse = SpectrumExtensions.ToFrequencies(this.ventResponseCalculator.GetExternalVentResponse(instrument, oegAdultStandardFrequencies, ventLength, standardSpecificationFrequencies), centerFrequencies);
            Spectrum internalVentResponse = SpectrumExtensions.ToFrequencies(this.ventResponseCalculator.GetInternalVentResponse(instrument, ventLength, false, standardSpecificationFrequencies), centerFrequencies);
            bool isSensorEnabled = ((ISensorLogging)this.Log()).IsSensorEnabled("StIG2PIG");
            if (isSensorEnabled)
            {
                this.SensorToMatlabInput(externalVentResponse, "Spectrum externalVentResponse, received from VentResponseCalculator, StIG2InSituOut() in AcousticalTransformationEngine");
                this.SensorToMatlabInput(internalVentResponse, "Spectrum internalVentResponse, received from VentResponseCalculator, StIG2InSituOut() in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<Spectrum>(externalVentResponse, "StIG2PIG", "Spectrum externalVentResponse, received from VentResponseCalculator, StIG2InSituOut() in AcousticalTransformationEngine");
                ((ISensorLogging)this.Log()).Sensor<Spectrum>(internalVentResponse, "StIG2PIG", "Spectrum internalVentResponse, received from VentResponseCalculator, StIG2InSituOut() in AcousticalTransformationEngine");
            }
            // The device path, in dB, is input level plus stIG, open-ear gain, internal vent
            // response and corrected RECDD. The vent path is input level plus external vent
            // response.
            Spectrum devicePath = stIG.Add(oegAdult).Add(inputLevel).Add(internalVentResponse)
                .Add(recdd);
            Spectrum ventPath = inputLevel.Add(externalVentResponse);
            for (int i = 0; i < externalVentResponse.Frequencies.Length; i++)
            {
                // Above 2000 Hz the vent path is set to -100 dB, so the sum there is almost
                // exactly the device path. This assumes ventPath has one value per frequency in
                // externalVentResponse.
                if (externalVentResponse.Frequencies[i] > 2000.0)
                {
                    ventPath.Values[i] = -100.0;
                }
            }
            // The two paths are combined as energies rather than by adding dB values, so a much
            // weaker path barely changes the total.
            double[] values = doPowerAddition(devicePath.Values, ventPath.Values);
            return new Spectrum
            {
                Values = values,
                Frequencies = centerFrequencies
            };
        }

        // Works element by element. Each dB value is divided by 10 and passed through Pow(10), the
        // pair is summed, and the sum is brought back with Log10 times 10. Null input throws
        // ArgumentNullException, and unequal lengths throw ArgumentException.
        private double[] doPowerAddition(double[] vector1, double[] vector2)
        {
            if (vector1 == null)
            {
                throw new ArgumentNullException("vector1");
            }
            if (vector2 == null)
            {
                throw new ArgumentNullException("vector2");
            }
            if (vector1.Length != vector2.Length)
            {
                throw new ArgumentException("Dimensions must agree.", "vector1");
            }
            double[] linear1 = vector1.Div(10).Pow(10);
            double[] linear2 = vector2.Div(10).Pow(10);
            return linear1.Add(linear2).Log10().Multiply(10);
        }

        // Formats the values as a bracketed list with two-space separators; for example, {1.5, 2}
        // becomes "[  1.5  2  ]". The list is logged under StIG2PIG. Nothing is logged for a null
        // or empty spectrum or when no logger was supplied. Numbers use the current culture's
        // formatting.
        private void SensorToMatlabInput(Spectrum spectrum, string description)
        {
            if ((object)spectrum != null && spectrum.Values.Length != 0 && logging != null)
            {
                StringBuilder stringBuilder = new StringBuilder("[  ");
                for (int i = 0; i < spectrum.Values.Length; i++)
                {
                    stringBuilder.Append(spectrum.Values[i]);
                    stringBuilder.Append("  ");
                }
                stringBuilder.Append("]");
                ((ISensorLogging)this.Log()).Sensor<string>(stringBuilder.ToString(), "StIG2PIG", description);
            }
        }

        // Uses the same format and skip rules as the Spectrum overload, applied to a plain array
        // such as the center frequencies.
        private void SensorToMatlabInput(double[] values, string description)
        {
            if (values != null && values.Length != 0 && logging != null)
            {
                StringBuilder stringBuilder = new StringBuilder("[  ");
                for (int i = 0; i < values.Length; i++)
                {
                    stringBuilder.Append(values[i]);
                    stringBuilder.Append("  ");
                }
                stringBuilder.Append("]");
                ((ISensorLogging)this.Log()).Sensor<string>(stringBuilder.ToString(), "StIG2PIG", description);
            }
        }
    }
}
