using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    /// <summary>
    /// Age thresholds are in whole months; a patient counts as a child strictly below 216 months,
    /// so exactly 216 months is already an adult.
    /// </summary>
    public static class Helper
    {
        #region private consts
        // 18 years
        private const int ChildNumberOfMonths = 216;
        #endregion

        #region public methods
        /// <summary>
        /// Determines whether the specified age is child.
        /// </summary>
        /// <param name="ageInMonths">age od patient.</param>
        /// <returns>true if age is young/child.</returns>
        public static bool IsChild(int ageInMonths)
        {
            // Example: 215 months gives true, 216 gives false; negative ages also count as child.
            return ageInMonths < ChildNumberOfMonths;
        }

        /// <summary>
        /// Determines whether the specified age is adult.
        /// </summary>
        /// <param name="ageInMonths">age.</param>
        /// <returns>true if age is adult.</returns>
        public static bool IsAdult(int ageInMonths)
        {
            // Always the exact complement of IsChild, so every age falls in exactly one of the two
            // groups.
            return !IsChild(ageInMonths);
        }

        /// <summary>
        /// Checks if both array ar equal.
        /// </summary>
        /// <param name="first">first array.</param>
        /// <param name="second">second array.</param>
        /// <param name="rationale">current rationale.</param>
        /// <returns>true if lists are equal.</returns>
        public static bool ArePersonalizationRulesEqual(PersonalizationRule[] first, PersonalizationRule[] second, string rationale)
        {
            // Two null arrays compare equal, while a null array against an empty one does not.
            if (first == null)
            {
                return second == null;
            }

            if (second == null)
            {
                return false;
            }

            IEnumerable<PersonalizationRule> firstRules = first.AsEnumerable();
            IEnumerable<PersonalizationRule> secondRules = second.AsEnumerable();

            // For any non-null rationale other than VACPlus, brightness and soft gain rules are
            // ignored in the comparison; a null rationale keeps them.
            if (rationale != null && !rationale.Equals("FVM.FittingRationale.VACPlus"))
            {
                // remove brightness and soft gain rules from personalization rules
                firstRules = first.Where(p => !(p is BrightnessRule));
                firstRules = firstRules.Where(p => !(p is SoftGainRule));
                secondRules = second.Where(p => !(p is BrightnessRule));
                secondRules = secondRules.Where(p => !(p is SoftGainRule));
            }

            // Comparing counts as well as containment both ways treats the arrays as equal
            // regardless of order; duplicates are only matched by presence, so [A, A, B] equals
            // [A, B, B].
            return firstRules.Count() == secondRules.Count() &&
                firstRules.All(p => secondRules.Any(p.Equals)) &&
                secondRules.All(r => firstRules.Any(r.Equals));
        }

        /// <summary>
        /// will give list of rationale name which is being used in session data
        /// for all sides;
        /// if session date do not have rationale name to be used then it will use
        /// rationale name from client data
        /// </summary>
        /// <param name="sessionData">current session data.</param>
        /// <returns>collection of rationales.</returns>
        public static Sideable<string> GetP1RationaleNames(SessionData sessionData)
        {
            var rationaleNames = new Sideable<string>();
            foreach (var side in StrictSideHelper.Sides())
            {
                // The first program setup's rationale on that side wins; the client's fitting
                // rationale id is used only when that is null, and the result may still be null.
                string fittingRationaleName =
                    sessionData?.InstrumentSelection?.Value(side)?.Programs?.ProgramSetups?.FirstOrDefault()?.RationaleName
                    ?? sessionData?.ClientData?.ClinicalPatient?.FittingRationaleId;

                rationaleNames.Assign(side, fittingRationaleName);
            }

            return rationaleNames;
        }

        /// <summary>
        /// Reevaluate measured RECD if needed due to age changes.
        /// </summary>
        /// <param name="sessionData">current session data.</param>
        /// <param name="ageFromLastSession">age from last/non current session.</param>
        internal static void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int ageFromLastSession)
        {
            // -1 marks that no earlier session exists, so there is no age to compare against.
            if (ageFromLastSession == -1)
            {
                // No previous session
                return;
            }

            bool shallTriggerEvent = false;
            // Only a child at the last session who has since grown older can need a new RECD
            // evaluation; an unchanged age or an adult skips it.
            if (sessionData?.ClientData?.ClinicalPatient != null &&
                sessionData.OfficeSession != null &&
                Helper.IsChild(ageFromLastSession) &&
                sessionData.ClientData.ClinicalPatient.AgeInMonths > ageFromLastSession)
            {
                foreach (var rer in sessionData.ClientData.ClinicalPatient.RealEarData.AsEnumerable())
                {
                    // One measured RECD on any ear is enough to set the flag; predicted or other
                    // origins never set it.
                    if (rer.DataOriginRECD == RealEarDataOrigin.Measured)
                    {
                        shallTriggerEvent = true;
                        break;
                    }
                }

                if (shallTriggerEvent)
                {
                    // The flag is only ever set to true here and never reset, so a flag set
                    // earlier stays set.
                    sessionData.OfficeSession.ReevaluateMeasuredRecd = true;
                }
            }
        }
        #endregion
    }
}
