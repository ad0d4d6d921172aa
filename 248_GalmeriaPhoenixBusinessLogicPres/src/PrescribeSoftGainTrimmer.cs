/*
 * Prescribes the SoftGainTrimmer unit from two results: a rule value chosen from the injected
 * soft-gain rules, and per-channel slopes between the soft and moderate kneepoints. For the
 * slopes, the EndStepGain unit is obtained through the context's GetOrPrescribe, the kneepoint
 * provider supplies levels for that gain unit, and the gain differences are divided by the level
 * differences channel by channel. Rule selection prefers a rule that lists the program's rationale
 * name and falls back to one that lists Default, throwing a PrescriptionException when neither
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
using ImportingConstructorAttribute = Galmeria.Phoenix.Composition.ImportingConstructorAttribute;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeSoftGainTrimmer : IPrescribeUnit
    {
        private readonly IKneepointLevelsProvider kneepointLevelsProvider;
        private readonly IEnumerable<ISoftGainRule> softGainRules;
        /// <summary>
        /// The EndStepGain unit whose Map matrix supplies the soft and moderate gain rows.
        /// </summary>
        private readonly IPrescribeUnit gainPrescribeUnit;

        [ImportingConstructor]
        public PrescribeSoftGainTrimmer(IKneepointLevelsProvider kneepointLevelsProvider,
            IEnumerable<ISoftGainRule> softGainRules, [Instance("EndStepGain")] IPrescribeUnit gainPrescribeUnit)
        {
            this.kneepointLevelsProvider = kneepointLevelsProvider;
            this.softGainRules = softGainRules;
            this.gainPrescribeUnit = gainPrescribeUnit;
        }

        public string ProdRegsUnitName => "SoftGainTrimmer";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var instrumentId = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey;
            var program = prescribeContext.ProgramSetup;
            // P1's setup is passed to the rule together with the current program's setup.
            var p1Program = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).Programs[ProgramId.P1];

            // ToArray forces the lazy slope iterator, so its argument checks and division errors
            // surface inside Prescribe.
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["Rule"] = GetSoftGainTrimmerValue(prescribeContext.ProgramSetup.RationaleName, prescribeContext.ClinicalPatient, instrumentId, program, p1Program),
                ["SlopeBetweenKneepoints"] = GetSlopeBetweenKneepoints(prescribeContext).ToArray()
            }.ToProdRegsUnit();
        }

        private string GetSoftGainTrimmerValue(string rationaleName, ClinicalPatientData clientData,
            HipcConfiguration instrumentId, ProgramSetup program, ProgramSetup p1Program)
        {
            // The first matching rule in injection order wins. Contains tests list membership, not
            // substring matching.
            var rule = softGainRules.FirstOrDefault(c => c.FittingRationale.Contains(rationaleName));

            if (rule == null)
            {
                rule = softGainRules.FirstOrDefault(c => c.FittingRationale.Contains("Default"));

                if (rule == null)
                {
                    throw new PrescriptionException("Illegal rationale name. Cannot find a SoftGain Rule related to the rationale name : " + rationaleName);
                }
            }

            return rule.GetTrimmerValue(clientData.PersonalizationRules, instrumentId, program, p1Program);
        }

        private IEnumerable<double> GetSlopeBetweenKneepoints(IPrescribeContext prescribeContext)
        {
            ProdRegsUnit prescribe = prescribeContext.GetOrPrescribe(this.gainPrescribeUnit);
            var kpLevels = this.kneepointLevelsProvider.GetKPLevels(prescribeContext, prescribe);
            // Row 0 of Map and of the kneepoint levels is used as soft and row 1 as moderate. Any
            // later rows are ignored.
            return CalculateSlope(prescribe.MatrixDoubleValue("Map"), kpLevels);
        }

        private static IEnumerable<double> CalculateSlope(IReadOnlyList<double[]> gain,
            IReadOnlyList<double[]> kpLevels)
        {
            var doubleComparer = new DoubleComparer(6);

            // Because this is an iterator, these checks run on first enumeration, not when
            // CalculateSlope is called.
            if (gain.Count < 2)
            {
                throw new ArgumentOutOfRangeException(nameof(gain), $"Soft and moderate gain levels must be available");
            }
            if (kpLevels.Count < 2)
            {
                throw new ArgumentOutOfRangeException(nameof(kpLevels),
                    $"Soft and moderate gain kneepoint levels must be available");
            }

            // The channel count comes from gain[0], so gain[1] and both kpLevels rows must be at
            // least that long or indexing throws. For example, gains of 10 and 20 dB at levels 50
            // and 65 give (20 - 10) / (65 - 50) ≈ 0.667.
            for (var i = 0; i < gain[0].Length; i++)
            {
                var denominator = kpLevels[1][i] - kpLevels[0][i];
                // An infinite, NaN or zero level difference (as judged by DoubleComparer) aborts
                // the whole sequence instead of yielding a value, for example equal levels of 50
                // and 50.
                if (!double.IsInfinity(denominator) && !double.IsNaN(denominator) && !doubleComparer.Equals(denominator, 0))
                {
                    yield return (gain[1][i] - gain[0][i]) / denominator;
                }
                else
                {
                    throw new DivideByZeroException($"Division by 0 in {nameof(PrescribeSoftGainTrimmer)}.{nameof(CalculateSlope)} at index {i} where the denominator is calculated using {kpLevels[1][i]} - {kpLevels[0][i]}");
                }
            }
        }
    }
}
