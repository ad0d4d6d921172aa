/*
 * Extension helpers that drive a DslmioWrapper through a DSL prescription and turn its outputs
 * into matrices with one row per input level and one column per requested frequency. SetupDslAc or
 * SetupDslBc must run first: they load every fitting input into the wrapper and call Prescribe
 * once. GetReig then prescribes again for each DSL level. GetRear and ExtendInputRangeAc place
 * those rows into a matrix that covers the whole levels range, and ReduceRows thins that matrix to
 * selected rows. Wrapper outputs go through ToFrequencies onto the requested frequencies before
 * any arithmetic.
 */
using Galmeria.Phoenix.BusinessLogic.Dsl;

namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native
{
    public static class DslWrapperExtensions
    {
        /// <summary>
        /// Wraps the thresholds in a one-row jagged array, so callers read the per-frequency values
        /// from element 0.
        /// </summary>
        public static double[][] GetKneepointLevels(this DslmioWrapper dslWrapper, double[] frequencies)
        {
            return new[]
            {
                dslWrapper.GetCompressionThresholds()
                    .From2DimArray().ToFrequencies(frequencies).Values
            };
        }

        /// <summary>
        /// Builds a two-row matrix and hands it to the wrapper: row 0 holds the frequencies from
        /// OneThirdFrequencies and row 1 holds -50 for each of them. The last call binds to the
        /// wrapper's own SetExpansionThresholds(double[][]) because C# prefers an applicable
        /// instance method over an extension method, so it does not recurse.
        /// </summary>
        public static void SetExpansionThresholds(this DslmioWrapper dslWrapper)
        {
            var oneThirdFrequencies = dslWrapper.OneThirdFrequencies();
            var customExpansionThresholds = new double[2][];
            customExpansionThresholds[0] = new double[oneThirdFrequencies.Length];
            customExpansionThresholds[1] = new double[oneThirdFrequencies.Length];
            for (int i = 0; i < oneThirdFrequencies.Length; i++)
            {
                customExpansionThresholds[0][i] = oneThirdFrequencies[i];
                customExpansionThresholds[1][i] = -50;
            }
            dslWrapper.SetExpansionThresholds(customExpansionThresholds);
        }

        /// <summary>
        /// Returns one gain row per DSL level on the requested frequencies. For DSL entry i, row i
        /// + offset of the free-field matrix is sent as the input spectrum, Prescribe runs again,
        /// and the targets are read with row 0 as frequencies and the last row as values. The
        /// free-field matrix is computed once, before the loop changes the wrapper's input level.
        /// </summary>
        public static double[][] GetReig(this DslmioWrapper dslWrapper, double[] frequencies, int[] dslLevels,
            double[] levels)
        {
            var inputLevelsFreeField = dslWrapper.GetInputLevelsFreeField(frequencies, dslLevels, levels);
            var gainVsLevel = new double[dslLevels.Length][];
            // Level-matrix row for DSL entry 0, which assumes one row per level step: levels
            // starting at 0 and dslLevels starting at 55 give offset 55, so entry 0 reads row 55
            // and entry 3 reads row 58.
            var offset = dslLevels.First() - (int)levels.First();
            for (int i = 0; i < dslLevels.Length; i++)
            {
                int row = i + offset;

                var inputSpectrum = new Spectrum
                {
                    Frequencies = frequencies,
                    Values = inputLevelsFreeField[row]
                };
                dslWrapper.SetInputSignalLevel(inputSpectrum.To2DimArray());
                dslWrapper.Prescribe();

                var linearGain = new Spectrum
                {
                    Frequencies = dslWrapper.GetTargets().First(),
                    Values = dslWrapper.GetTargets().Last()
                };
                gainVsLevel[i] = linearGain.ToFrequencies(frequencies).Values;
            }
            return gainVsLevel;
        }

        /// <summary>
        /// Shifts the wrapper's input sound-field spectrum by each level's distance from the first
        /// DSL level. Example: spectrum value 50, levels[row] = 60 and dslLevels[0] = 55 give 55 in
        /// that cell.
        /// </summary>
        public static double[][] GetInputLevelsFreeField(this DslmioWrapper dslWrapper, double[] frequencies, int[] dslLevels, double[] levels)
        {
            var inputSignalSoundField =
                dslWrapper.GetInputSignalSoundField().From2DimArray().ToFrequencies(frequencies);
            var inputLevelsFreeField = DoubleMatrixExtensions.Create(levels.Length, frequencies.Length, 0d);
            inputLevelsFreeField.ForEach((row, col) =>
            {
                inputLevelsFreeField[row][col] = inputSignalSoundField.Values[col] + levels[row] - dslLevels.First();
            });
            return inputLevelsFreeField;
        }

        /// <summary>
        /// Selects the rows at the values from 0.LinSpace(115, 24), each truncated to an int index.
        /// The matrix must have a row for the largest index produced, and the returned rows are the
        /// same array instances, not copies.
        /// </summary>
        public static double[][] ReduceRows(this double[][] gainExtended) =>
            0.LinSpace(115, 24).ToSelectArray((value, i) => gainExtended[((int)value)]);


        /// <summary>
        /// SetExpansionThresholds here resolves to the parameterless extension above.
        /// </summary>
        public static void SetupDslAc(
            this DslmioWrapper dslWrapper,
            double[][] ACAudiogram,
            double[][] BCAudiogram,
            double[][] UCLAudiogram,
            int ageInMonths,
            (string measurementMethod, string commonLevel, string type) audiometry,
            (bool abrCorrection, double[][] referenceListeningCondition) abrCorrection,
            bool isBinauralFitting,
            int[] dslLevels,
            double[] crossoverFrequencies,
            string clientType,
            string dslStyle)
        {
            // Age 0 becomes 1 and ages above 150 become 150; any other value passes unchanged.
            switch (ageInMonths)
            {
                case 0:
                    ageInMonths = 1;
                    break;
                case > 150:
                    ageInMonths = 150;
                    break;
            }

            dslWrapper.SetAge(ageInMonths);
            dslWrapper.SetAudiometryMeasurementMethod(audiometry.measurementMethod, audiometry.commonLevel);
            dslWrapper.SetAudiograms(ACAudiogram, BCAudiogram, UCLAudiogram, audiometry.type);
            if (abrCorrection.abrCorrection)
            {
                dslWrapper.SetABRCorrection(abrCorrection.referenceListeningCondition);
            }
            dslWrapper.SetHearingAidStyle(dslStyle);
            dslWrapper.SetProgramIsNoise(false);
            dslWrapper.SetClientType(clientType);
            dslWrapper.SetBinauralType(isBinauralFitting);
            dslWrapper.SetCircuitIsLinear(false);
            dslWrapper.SetChannelLayout(crossoverFrequencies);
            dslWrapper.SetExpansionThresholds();
            dslWrapper.SetInputSignalLevel(dslLevels.First());
            dslWrapper.Prescribe();
        }

        /// <summary>
        /// Copies the per-DSL-level gains into a full-levels matrix. Rows below the first DSL level
        /// repeat its row, and each column is extrapolated upward from a start row chosen from the
        /// gain steps.
        /// </summary>
        public static double[][] ExtendInputRangeAc(this DslmioWrapper dslWrapper, double[] levels, double[] frequencies, double[][] gain, int[] dslLevels)
        {
            var gainExtended = DoubleMatrixExtensions.Create(levels.Length, frequencies.Length, 0d);
            var offset = (int)(dslLevels.First() - levels.First());
            for (int i = 0; i < dslLevels.Length; i++)
            {
                gainExtended[offset + i] = gain[i];
            }

            // Rows 0 to offset-1 receive the same array instance as row offset, so a write into
            // row offset would change them too; the extrapolation below only writes rows after
            // offset.
            var lowLevelsVal = Enumerable.Repeat(gainExtended[offset], offset);
            lowLevelsVal.ToSelectArray((v, i) => gainExtended[i] = v);

            var compressionRatio = dslWrapper.GetRawCompressionRatio().From2DimArray().ToFrequencies(frequencies);
            // Capping ratios at 4 limits the slope below to at least -0.75 per row.
            compressionRatio.Values = compressionRatio.Values.ToSelectArray(v => Math.Min(v, 4));

            // Gain steps between consecutive DSL levels are rounded to four decimals away from
            // zero so that tiny residues compare equal to 0 in the search below.
            var diff = gain.Skip(1).ToSelectArray((v, i) => v.Subtract(gain[i]))
                .Round(4, null, MidpointRounding.AwayFromZero);

            foreach (var col in Enumerable.Range(0, frequencies.Length))
            {
                var lastZeroIdx = diff.GetColumn(col).ToList().LastIndexOf(0);
                // Extrapolation starts after the last flat step in this column, or after the first
                // DSL row if no step is flat. Example: steps [-0.5, 0, 0] give lastZeroIdx 2 and
                // row = offset + 3, so rows from offset + 4 up are rewritten.
                var row = lastZeroIdx < 0 ? offset : lastZeroIdx + 1 + offset;
                // Ratio 2 gives -(2 - 1) / 2 = -0.5 per row, and ratio 1 gives 0.
                double slope = -(compressionRatio.Values[col] - 1) / compressionRatio.Values[col];
                for (int k = row + 1; k < levels.Length; k++)
                {
                    gainExtended[k][col] = gainExtended[k - 1][col] + slope;
                }
            }
            return gainExtended;
        }


        /// <summary>
        /// Bone-conduction setup runs on fixed "BAHS", "DialLevel" and "REAR" settings plus the
        /// custom BAHS device and the RHCD. The rationale string serves as the client type.
        /// </summary>
        public static void SetupDslBc(
            this DslmioWrapper dslWrapper,
            double[][] skull2Head,
            string AudiometryMethod,
            double[][] ACAudiogram,
            double[][] UCLAudiogram,
            string dslStyle,
            (double[][] headRef, double[][] tableRef) customBahsDeviceParameters,
            int ageInMonths,
            bool isBinauralFitting,
            int[] dslLevels,
            double[] crossoverFrequencies,
            string rationale)
        {
            var age = ageInMonths;

            // Only age 0 is raised to 1; unlike SetupDslAc, this method sets no upper cap.
            if (age == 0)
            {
                age = 1;
            }

            dslWrapper.SetAge(age);
            dslWrapper.SetAudiometryMeasurementMethod(AudiometryMethod, "BAHS");
            dslWrapper.SetAudiogramAC(ACAudiogram, "DialLevel");
            dslWrapper.SetAudiogramUCL(UCLAudiogram, "DialLevel");
            dslWrapper.SetCustomBahsDevice(customBahsDeviceParameters.headRef, customBahsDeviceParameters.tableRef);
            dslWrapper.SetHearingAidStyle(dslStyle);
            dslWrapper.SetRhcd(skull2Head);
            dslWrapper.SetProgramIsNoise(false);
            dslWrapper.SetVerificationFormat("REAR");
            dslWrapper.SetClientType(rationale);
            dslWrapper.SetBinauralType(isBinauralFitting);
            dslWrapper.SetCircuitIsLinear(false);
            dslWrapper.SetChannelLayout(crossoverFrequencies);
            dslWrapper.SetExpansionThresholds();
            dslWrapper.SetInputSignalLevel(dslLevels.First());
            dslWrapper.Prescribe();
        }

        /// <summary>
        /// Places the REIG rows at row offset + i, the same mapping GetReig uses. Rows outside the
        /// DSL range stay 0.
        /// </summary>
        public static double[][] GetRear(
            this DslmioWrapper dslWrapper,
            double[] frequencies,
            int[] dslLevels,
            double[] allLevels)
        {
            var reigs = dslWrapper.GetReig(frequencies, dslLevels, allLevels);
            var result = DoubleMatrixExtensions.Create(allLevels.Length, frequencies.Length, 0d);
            var offset = (int)(dslLevels.First() - allLevels.First());
            for (int i = 0; i < dslLevels.Length; i++)
            {
                result[offset + i] = reigs[i];
            }
            return result;
        }
    }
}
