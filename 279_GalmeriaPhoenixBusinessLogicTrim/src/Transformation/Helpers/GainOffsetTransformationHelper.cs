/*
 * Applies a requested gain offset to a gain map and legalizes the result, where the map has one
 * row per knee-point level and one column per frequency. Both public offset entry points pass a
 * per-cell lambda to the private ApplyGainsOffset. That method reads the knee-point levels, runs
 * the lambda on a copy of the input gains, legalizes the whole map and rounds it. When a side is
 * set and UpdateGainsBlocked is true, each cell first adds in its stored blocked gain and then
 * resets it. After legalization, whatever the legalizer removed is added back to the store for
 * that side and program slot.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    [Export(typeof(IGainOffsetTransformationHelper), IsSingleton = true)]
    internal class GainOffsetTransformationHelper : IGainOffsetTransformationHelper
    {
        private readonly IGainLegalizer gainLegalizer;
        private readonly IQueryConstantsModel configuration;
        private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;

        [ImportingConstructor]
        public GainOffsetTransformationHelper(
            IGainLegalizer gainLegalizer,
            IQueryConstantsModel configuration,
            IVolumeControlLimitCalculator volumeControlLimitCalculator)
        {
            this.gainLegalizer = gainLegalizer;
            this.configuration = configuration;
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
        }

        /// <summary>
        /// Always returns four rows, in the order KP, medium, loud and very loud. Row 0 is always a
        /// copy of the "KP" prod reg. If the KpMedium reg is not found, rows 1 to 3 are taken from
        /// the constant instead. In that case the constant's arrays are used as they are, without a
        /// copy. The lazy constant is only evaluated in that fallback case.
        /// </summary>
        public double[][] ValidateAndGetKPLevels(TrimmerArgumentsBase trimmerArguments, Lazy<double[][]> kneePointLevelsConstant)
        {
            double[][] kpLevels = new double[4][];
            kpLevels[0] = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(trimmerArguments.AccessibleProdRegs, "KP").Value.Copy();
            // A null result here is what selects the fallback to the constant for rows 1 to 3.
            var kpMedium = ProdRegsUtil.GetProdRegIfPossible<VectorDoubleProdRegs>(trimmerArguments.AccessibleProdRegs, "KpMedium", null, null, null, true);
            if (kpMedium != null)
            {
                kpLevels[1] = kpMedium.Value.Copy();
                kpLevels[2] = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(trimmerArguments.AccessibleProdRegs, "KpLoud").Value.Copy();
                kpLevels[3] = ProdRegsUtil.GetProdReg<VectorDoubleProdRegs>(trimmerArguments.AccessibleProdRegs, "KpVeryLoud").Value.Copy();
            }
            else
            {
                kpLevels[1] = kneePointLevelsConstant.Value[1];
                kpLevels[2] = kneePointLevelsConstant.Value[2];
                kpLevels[3] = kneePointLevelsConstant.Value[3];
            }

            return kpLevels;
        }

        /// <summary>
        /// For each cell, the added offset is gainOffsetFunction(newIndex, f) minus the previous
        /// offset. For example, 6 dB at the new index and 4 dB at the current index adds +2 dB to
        /// every band at that frequency. The very-loud row is included, and the blocked-gains store
        /// is not touched because UpdateGainsBlocked is false.
        /// </summary>
        public double[][] ApplyMatrixBasedGainOffset(double[][] inputGain, int currentIndex, int newIndex, TrimmerTransformationArguments arguments, Func<int, int, double> gainOffsetFunction, Func<int, int, double> previousGainOffset = null)
        {
            var data = new ApplyGainsOffsetData
            {
                InputGains = inputGain,
                Arguments = arguments,
                UpdateGainsBlocked = false,
                CanModifyGainsAtVeryLoudLevel = true
            };

            return ApplyGainsOffset(
                data,
                (gain, nFrequencies, nBands) =>
                {
                    for (int band = 0; band < nBands; band++)
                    {
                        for (int frequencyIndex = 0; frequencyIndex < nFrequencies; frequencyIndex++)
                        {
                            var offset = gainOffsetFunction(newIndex, frequencyIndex);

                            // A supplied previousGainOffset can differ per band, while the
                            // currentIndex fallback subtracts the same value from every band.
                            if (previousGainOffset is not null)
                            {
                                offset -= previousGainOffset(band, frequencyIndex);
                            }
                            else
                            {
                                offset -= gainOffsetFunction(currentIndex, frequencyIndex);
                            }

                            gain[band][frequencyIndex] += offset;
                        }
                    }

                    return gain;
                });
        }

        /// <summary>
        /// Offsets start at data.StartingFrequencyIndex, so lower frequency columns keep their
        /// input gain. The very-loud row is skipped when CanModifyGainsAtVeryLoudLevel is false.
        /// </summary>
        public double[][] ApplyGainsOffset(ApplyGainsOffsetData data)
        {
            return ApplyGainsOffset(
                data,
                (gain, nFrequencies, nBands) =>
                {
                    for (int band = 0; band < nBands; band++)
                    {
                        for (int frequencyIndex = data.StartingFrequencyIndex; frequencyIndex < nFrequencies; frequencyIndex++)
                        {
                            var gainOffset = data.GainOffsetFunction(band, frequencyIndex);
                            var offset = CalculateOffsetToApply(data, gainOffset, band, frequencyIndex);

                            gain[band][frequencyIndex] += offset;

                            // The stored amount was just folded into this cell's offset, so it is
                            // cleared here to avoid applying it twice. After legalization,
                            // ApplyGainsOffset refills the store with the new legalization
                            // difference.
                            if (data.UpdateGainsBlocked)
                            {
                                ResetGainsBlocked(data, band, frequencyIndex);
                            }
                        }
                    }

                    return gain;
                });
        }

        /// <summary>
        /// Builds gain limits, then sets up legalization arguments with an all-ones priority matrix
        /// (levels × frequencies) and the given map. The knee-point prod regs are overwritten with
        /// kpLevels before the legalizer is called.
        /// </summary>
        public double[][] LegalizeGain(double[][] gain, double[][] kpLevels, TrimmerArgumentsBase arguments)
        {
            var getGainLimitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, false);
            var gainLimits = gainLegalizer.GetGainLimits(getGainLimitsArguments);

            var priority = CreatePriorityMatrix(kpLevels.Length, kpLevels[0].Length);
            var getLegalizedGainArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, gainLimits, priority);

            getLegalizedGainArguments.Map = gain;
            // The prod reg is deep-copied before SetValue, so the one held by the shared arguments
            // keeps its own values.
            getLegalizedGainArguments.KpProdReg = (VectorDoubleProdRegs)getLegalizedGainArguments.KpProdReg.DeepCopy();
            ProdRegsUtil.SetValue(getLegalizedGainArguments.KpProdReg, kpLevels[0]);

            getLegalizedGainArguments.KpMedium = (VectorDoubleProdRegs?)getLegalizedGainArguments.KpMedium?.DeepCopy();
            // KpLoud and KpVeryLoud are only refreshed when a KpMedium reg exists. Without one,
            // the four knee-point rows go to the legalizer as a copied constant instead.
            if (getLegalizedGainArguments.KpMedium != null)
            {
                ProdRegsUtil.SetValue(getLegalizedGainArguments.KpMedium, kpLevels[1]);
                getLegalizedGainArguments.KpLoud = (VectorDoubleProdRegs?)getLegalizedGainArguments.KpLoud?.DeepCopy();
                if (getLegalizedGainArguments.KpLoud != null)
                {
                    ProdRegsUtil.SetValue(getLegalizedGainArguments.KpLoud, kpLevels[2]);
                }

                getLegalizedGainArguments.KpVeryLoud = (VectorDoubleProdRegs?)getLegalizedGainArguments.KpVeryLoud?.DeepCopy();
                if (getLegalizedGainArguments.KpVeryLoud != null)
                {
                    ProdRegsUtil.SetValue(getLegalizedGainArguments.KpVeryLoud, kpLevels[3]);
                }
            }
            else
            {
                getLegalizedGainArguments.KneePointConstant = kpLevels.Copy();
            }

            return gainLegalizer.GetLegalizedGain(getLegalizedGainArguments);
        }

        /// <summary>
        /// Recomputes gain limits with the factory flag set to true. It then lets
        /// VolumeControlLimitHelper update the volume-control local minimum and maximum on the
        /// given gain prod reg.
        /// </summary>
        public void RecalculateMinMaxVolumeControlLocalLimits(TrimmerTransformationArguments arguments, MatrixDoubleProdRegs gainProdReg)
        {
            var limitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, true);
            var limits = gainLegalizer.GetGainLimits(limitsArguments);
            VolumeControlLimitHelper.UpdateVCMinMaxLocalLimit(volumeControlLimitCalculator, arguments, gainProdReg, limits);
        }

        private double[][] ApplyGainsOffset(ApplyGainsOffsetData data, Func<double[][], int, int, double[][]> offsetGainCalculator)
        {
            // The lookup returns the first of the two keys that exists, and it runs only if
            // ValidateAndGetKPLevels falls back to the constant.
            Lazy<double[][]> kneePointLevelsConstant = new(() =>
            {
                var hipc = data.Arguments.TrimmerDefinition.HiKey;
                return configuration.GetFirstExistingConstant<double[][]>(hipc, "CCP.PR_KPLevels", "FSPlatform.PR_KPLevels");
            });

            var kpLevels = ValidateAndGetKPLevels(data.Arguments, kneePointLevelsConstant);

            var newGains = GetNewGains(data.InputGains, kpLevels, offsetGainCalculator, data.CanModifyGainsAtVeryLoudLevel);

            //must apply legalization algorithm always on the new entire gains
            var legalizedGains = LegalizeGain(newGains, kpLevels, data.Arguments);

            // Each difference is requested gain minus legalized gain. For example, 40 dB requested
            // and 35 dB allowed adds 5 dB to the blocked store, so a later offset can re-apply it.
            if (data.Side != null && data.UpdateGainsBlocked)
            {
                var differences = CalculateGainDifferences(newGains, legalizedGains);
                UpdateGainsBlocked(data, differences);
            }

            // Rounding uses MidpointRounding.AwayFromZero, so 2.5 becomes 3 and -2.5 becomes -3.
            return legalizedGains.Round(MidpointRounding.AwayFromZero);
        }

        private double[][] GetNewGains(double[][] inputGain, double[][] kpLevels, Func<double[][], int, int, double[][]> offsetGainCalculator, bool canModifyGainsAtVeryLoudLevel)
        {
            double[][] newGains = inputGain.Copy();

            //Add or deduct accordingly to the requested gain offset change
            var nFrequencies = kpLevels[0].Length;
            // With the four knee-point rows this gives 4 bands, or 3 when the very-loud row must
            // stay unchanged. The frequency count comes from the KP row, so every gain row needs
            // at least that many columns.
            var nBands = kpLevels.Length - (canModifyGainsAtVeryLoudLevel ? 0 : 1);
            newGains = offsetGainCalculator(newGains, nFrequencies, nBands);
            return newGains;
        }

        private double[][] AddGainOffsets(double[][] firstGainMap, double[][] secondGainMap)
        {
            return Map(firstGainMap, secondGainMap, (one, two) => one + two);
        }

        private double[][] CalculateGainDifferences(double[][] firstGainMap, double[][] secondGainMap)
        {
            return Map(firstGainMap, secondGainMap, (one, two) => one - two);
        }

        /// <summary>
        /// Combines two maps cell by cell. A null second map throws, and a null first map yields a
        /// copy of the second, so an empty blocked store becomes the difference itself. Row counts
        /// must match; within each row, Zip stops at the shorter row.
        /// </summary>
        private double[][] Map(double[][] firstGainMap, double[][] secondGainMap, Func<double, double, double> function)
        {
            if (secondGainMap == null)
            {
                throw new ArgumentNullException(nameof(secondGainMap));
            }

            if (firstGainMap == null)
            {
                return secondGainMap.Copy();
            }

            if (firstGainMap.GetLength(0) != secondGainMap.GetLength(0))
            {
                throw new ArgumentException("Invalid firstGainMap", nameof(firstGainMap));
            }

            return firstGainMap.Select((row, x) => row.Zip(secondGainMap[x], function).ToArray()).ToArray();
        }

        private void UpdateGainsBlocked(ApplyGainsOffsetData data, double[][] diff)
        {
            TrimmerDefinition trimmerDefinition = data.Arguments.TrimmerDefinition;

            // Nothing is stored when there is no blocked-gains store for this side.
            if (trimmerDefinition.GainsBlockedData?.Value(data.Side!.Value) == null)
            {
                return;
            }

            // The existing blocked gains for the program slot plus the new differences are written
            // back together with the configured center frequencies.
            var gainsBlocked = AddGainOffsets(trimmerDefinition.GainsBlockedData.Value(data.Side!.Value).GetGainsBlocked(trimmerDefinition.ProgramSlot), diff);
            var frequencies = GetFrequencies(data.Arguments);
            trimmerDefinition.GainsBlockedData.Value(data.Side!.Value).SetGainsBlocked(gainsBlocked, frequencies, trimmerDefinition.ProgramSlot);
        }

        private double[] GetFrequencies(TrimmerArgumentsBase trimmerArguments)
        {
            return configuration.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", trimmerArguments.TrimmerDefinition.HiKey.ToHearingDeviceConfiguration());
        }

        /// <summary>
        /// Every level and frequency gets the same priority of 1.0.
        /// </summary>
        private static double[][] CreatePriorityMatrix(int nLevels, int nFrequencies)
        {
            return Enumerable.Range(0, nLevels).Select(n => Enumerable.Repeat(1d, nFrequencies).ToArray()).ToArray();
        }

        /// <summary>
        /// The blocked lookup treats a missing store or a missing side as 0 dB.
        /// </summary>
        private static double CalculateOffsetToApply(ApplyGainsOffsetData data, double offset, int band, int frequencyIndex)
        {
            TrimmerDefinition trimmerDefinition = data.Arguments.TrimmerDefinition;
            // Without a side the requested offset is used as is. With a side, a stored 3 dB plus a
            // requested 2 dB gives 5 dB.
            if (data.Side is null)
            {
                return offset;
            }

            return (data.Arguments.TrimmerDefinition.GainsBlockedData?.Value(data.Side!.Value)?.GetGainsBlocked(trimmerDefinition.ProgramSlot, band, frequencyIndex) ?? 0) + offset;
        }

        private static void ResetGainsBlocked(ApplyGainsOffsetData data, int band, int frequencyIndex)
        {
            TrimmerDefinition trimmerDefinition = data.Arguments.TrimmerDefinition;
            if (trimmerDefinition.GainsBlockedData is null || data.Side is null)
            {
                return;
            }

            trimmerDefinition.GainsBlockedData.Value(data.Side!.Value)?.Reset(trimmerDefinition.ProgramSlot, band, frequencyIndex);
        }
    }
}
