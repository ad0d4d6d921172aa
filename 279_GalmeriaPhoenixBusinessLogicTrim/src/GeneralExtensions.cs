namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    using System;
    using System.Linq;
    using Syrora.MpConfig;
    // using CoreContracts.Extension;

    /// <summary>
    /// Class with general trimmer specific extension methods.
    /// </summary>
    public static class GeneralExtensions
    {
        /// <summary>
        /// Turns a wildcard pattern ('*' any text, '?' one character) into a whole-string regex.
        /// </summary>
        public static string WildcardToRegex(this string pattern)
        {
            return "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        /// <summary>
        /// Value of a "Key=Value" segment of a backslash-separated locator; null for a null locator.
        /// </summary>
        public static string GetPart(this string locator, string key)
        {
            return locator == null ? null : TrimmerPathHelper.GetPart(locator, key);
        }

        /// <summary>
        /// Gets the TEC for the assigned instrument.
        /// </summary>
        /// <param name="instrumentId">Instrument id.</param>
        /// <param name="constantsModel">The query constant model.</param>
        /// <returns>
        /// TEC.
        /// </returns>
        public static double[] GetTec(this HipcConfiguration instrumentId, IQueryConstantsModel constantsModel)
        {
            if (constantsModel == null)
            {
                throw new ArgumentNullException(nameof(constantsModel), "Constants model was not set.");
            }

            var hearingDeviceConfiguration = instrumentId.ToHearingDeviceConfiguration();
            var standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            var hook = instrumentId.Hook();

            // A missing hook or "HIPC.Hook.None" gives zeros at every standard frequency, so it
            // adds nothing when the corrections are summed.
            if (string.IsNullOrEmpty(hook) || hook == "HIPC.Hook.None")
            {
                return Enumerable.Repeat((double)0, standardFrequencies.Length).ToArray();
            }

            // The constant table is resampled to the standard frequencies so it lines up index by
            // index with the other corrections.
            return
                constantsModel.GetConstant<double[][]>("ASTHI.Tec", hearingDeviceConfiguration)
                    .ToSpectrum()
                    .ToFrequencies(standardFrequencies)
                    .Values;
        }

        /// <summary>
        /// Gets the tubing correction for the assigned instrument.
        /// </summary>
        /// <param name="instrumentId">Instrument id.</param>
        /// <returns>
        /// Tubing correction.
        /// </returns>
        public static double[] GetTubingCorrection(this HipcConfiguration instrumentId)
        {
            var standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            var tubing = instrumentId.Tubing();

            // No tubing gives a zero correction of the standard length, which keeps the summation
            // indexes valid.
            if (string.IsNullOrEmpty(tubing) || tubing == "HIPC.Tubing.None")
            {
                return Enumerable.Repeat((double)0, standardFrequencies.Length).ToArray();
            }

            return
                AudiologicalConstants.GetTubingCorrection(tubing)
                    .ToFrequencies(standardFrequencies)
                    .Values;
        }

        /// <summary>
        /// Gets the hook correction for the assigned instrument.
        /// </summary>
        /// <param name="instrumentId">Instrument id.</param>
        /// <param name="constantsModel">The query constant model.</param>
        /// <returns>
        /// Hook correction.
        /// </returns>
        public static double[] GetHookCorrection(this HipcConfiguration instrumentId, IQueryConstantsModel constantsModel)
        {
            if (constantsModel == null)
            {
                throw new ArgumentNullException(nameof(constantsModel), "Constants model was not set.");
            }

            // Returned as stored, without resampling; the summation in
            // GetResponseForAlternativeAcoustics expects at least as many values as standard
            // frequencies.
            return constantsModel.GetConstant<double[]>("HWIP.HookCorrection", instrumentId.ToHearingDeviceConfiguration());
        }

        /// <summary>
        /// Gets the pressure division correction for the assigned instrument.
        /// </summary>
        /// <param name="instrumentId">Instrument id.</param>
        /// <param name="constantsModel">The query constant model.</param>
        /// <returns>
        /// Pressure division correction.
        /// </returns>
        public static double[] GetPdc(this HipcConfiguration instrumentId, IQueryConstantsModel constantsModel)
        {
            if (constantsModel == null)
            {
                throw new ArgumentNullException(nameof(constantsModel), "Constants model was not set.");
            }

            var hearingDeviceConfiguration = instrumentId.ToHearingDeviceConfiguration();
            var standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;

            return
                constantsModel.GetConstant<double[][]>("ASTHI.PDC", hearingDeviceConfiguration)
                    .ToSpectrum()
                    .ToFrequencies(standardFrequencies)
                    .Values;
        }

        /// <summary>
        /// Gets the response for alternative acoustics.
        /// </summary>
        /// <param name="instrumentId">Instrument id.</param>
        /// <param name="constantsModel">The query constant model.</param>
        /// <param name="fittingFrequencies">The fitting frequencies.</param>
        /// <returns>
        /// Spectrum with alternative acoustics values.
        /// </returns>
        public static double[] GetResponseForAlternativeAcoustics(
            this HipcConfiguration instrumentId,
            IQueryConstantsModel constantsModel,
            double[] fittingFrequencies)
        {
            if (constantsModel == null)
            {
                throw new ArgumentNullException(nameof(constantsModel), "Constants model was not set.");
            }

            instrumentId.ToHearingDeviceConfiguration();
            var standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            var hookCorrection = instrumentId.GetHookCorrection(constantsModel);
            var tubingCorrection = instrumentId.GetTubingCorrection();
            var tec = instrumentId.GetTec(constantsModel);
            var pdc = instrumentId.GetPdc(constantsModel);

            // Summed per standard frequency in dB-like additive terms. For example, hook 1, tubing
            // -2, TEC 3 and PDC 0.5 give 2.5.
            var responseToCalculate = new double[standardFrequencies.Length];

            for (int i = 0; i < responseToCalculate.Length; i++)
            {
                responseToCalculate[i] = hookCorrection[i] + tubingCorrection[i] + tec[i] + pdc[i];
            }

            // The summed response is resampled from the standard frequencies to the caller's
            // fitting frequencies.
            return new Spectrum { Frequencies = standardFrequencies, Values = responseToCalculate }.ToFrequencies(fittingFrequencies).Values;
        }
    }
}
