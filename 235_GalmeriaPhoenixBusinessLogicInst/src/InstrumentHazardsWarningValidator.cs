/*
 * Decides which hazard warnings apply to instrument keys: a high power warning, a child safety
 * hazard and an earmould hazard. For the high power check, instruments of generation 7.0 or later
 * are looked up in a table keyed by hardware platform and fitting level. Earlier generations
 * instead compare the fitting level value from the injected selection engine against a limit of 90
 * with child safety or 100 without. The child safety and earmould checks depend only on style
 * category and return false whenever childSafetyApplicable is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.Composition;
using CoreTypes = Galmeria.Phoenix;
using GalmeriaPhoenix = Galmeria.Phoenix;
using GalmeriaPhoenixBusinessLogic = Galmeria.Phoenix.BusinessLogic;
// using DS = Syrora.AudiologyService.Contracts;
using HazardWarning = Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.HighPowerHazardWarning;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [Export("Implementation", typeof(IInstrumentHazardsWarningValidator), IsSingleton = true)]
    public class InstrumentHazardsWarningValidator : IInstrumentHazardsWarningValidator
    {
        /// <summary>
        /// These constants are compared with StyleCategory() of each key's instrument id.
        /// </summary>
        private const string RITEStyleCategory = "HIPC.StyleCategory.RITE";
        private const string BTEStyleCategory = "HIPC.StyleCategory.BTE";
        private const string BCXStyleCategory = "HIPC.StyleCategory.BCX";
        private const string BCIStyleCategory = "HIPC.StyleCategory.BCI";
        private const string CustomStyleCategory = "HIPC.StyleCategory.Custom";

        /// <summary>
        /// Both limits are inclusive: a fitting level value of 90 with child safety gives
        /// HighPowerHazard, while 95 without child safety stays NotApplicable because it is below
        /// 100.
        /// </summary>
        private const int ChildSafetyHighPowerLimit = 90;
        private const int AdultSafetyHighPowerLimit = 100;

        private readonly IInstrumentSelectionEngine instrumentSelectionEngine;

        /// <summary>
        /// Entries are (hardware platform, fitting level, display flag). The getter returns a new
        /// Lazy on each read, so each .Value access in GetConstant builds its own list.
        /// </summary>
        private static Lazy<List<(string, string, bool)>> MpoWarningMapping
        {
            get
            {
                return new Lazy<List<(string, string, bool)>>(() =>
                {
                    return new List<(string, string, bool)>
                    {
                        // (Hardware Platform, Power Level, Should Display Warning)
                        ("HIPC.HardwarePlatform.Kenobi312PlusNl4RFSingle", "HIPC.FittingLevel.Level75", false),
                        ("HIPC.HardwarePlatform.Kenobi312PlusNl4RFSingle", "HIPC.FittingLevel.Level90", false),
                        ("HIPC.HardwarePlatform.VelaAu5MiniRiteT13", "HIPC.FittingLevel.Level60", false),
                        ("HIPC.HardwarePlatform.VelaAu5MiniRiteT13", "HIPC.FittingLevel.Level85", false),
                        ("HIPC.HardwarePlatform.VelaAu5MiniRiteT13", "HIPC.FittingLevel.Level100", false),
                        ("HIPC.HardwarePlatform.VelaAu5MiniRiteT13", "HIPC.FittingLevel.Level105", false),
                    };
                });
            }
        }

        [ImportingConstructor]
        public InstrumentHazardsWarningValidator(IInstrumentSelectionEngine instrumentSelectionEngine)
        {
            this.instrumentSelectionEngine = instrumentSelectionEngine;
        }

        /// <summary>
        /// Keys are checked in array order and the first warning other than NotApplicable is
        /// returned, so later keys are not examined. Null keys count as NotApplicable, and an empty
        /// array yields NotApplicable.
        /// </summary>
        public HazardWarning HighPowerHazardWarning(InstrumentKey[] instrumentKeys, bool childSafetyApplicable)
        {
            foreach (var instrumentKey in instrumentKeys)
            {
                var result = IsInstrumentAboveLimit(instrumentKey, childSafetyApplicable);
                if (result != HazardWarning.NotApplicable)
                    return result;
            }
            return HazardWarning.NotApplicable;
        }

        /// <summary>
        /// The receiver reaches the selection engine only for instruments older than generation
        /// 7.0.
        /// </summary>
        public HazardWarning HighPowerHazardWarning(InstrumentKey instrumentKey, bool childSafetyApplicable, string receiver)
        {
            return IsInstrumentAboveLimit(instrumentKey, childSafetyApplicable, receiver);
        }

        public bool IsChildSafetyHazard(InstrumentKey[] instrumentKeys, bool childSafetyApplicable, bool hasCros)
        {
            if (!childSafetyApplicable) return false;
            // Without CROS, the result is true only if a non-null key has the Custom, RITE, BCX or
            // BCI category. With CROS it is true whenever child safety applies, even for an empty
            // array.
            if (!hasCros)
                return instrumentKeys.Where(i => i != null).Any(i => i.InstrumentId.StyleCategory() == CustomStyleCategory || i.InstrumentId.StyleCategory() == RITEStyleCategory || i.InstrumentId.StyleCategory() == BCXStyleCategory || i.InstrumentId.StyleCategory() == BCIStyleCategory);
            return true;
        }

        public bool IsEarmouldHazard(InstrumentKey[] instrumentKeys, bool childSafetyApplicable)
        {
            if (!childSafetyApplicable) return false;
            // Only the BTE category raises the earmould hazard.
            return instrumentKeys.Where(i => i != null).Any(i => i.InstrumentId.StyleCategory() == BTEStyleCategory);
        }

        private HazardWarning IsInstrumentAboveLimit(InstrumentKey instrumentKey, bool childSafetyApplicable, string receiver = null)
        {
            if (instrumentKey == null) return HazardWarning.NotApplicable;

            // GetGeneration throws ArgumentException if the generation string does not parse as a
            // Version. For example, "7.0" takes this branch, while "6.2" falls through to the
            // fitting level value comparison.
            if (instrumentKey.IsGenerationOrLater(new Version(7, 0)))
            {
                if (!ShouldDisplayWarning(instrumentKey.InstrumentId))
                {
                    return HazardWarning.NotApplicable;
                }

                return HazardWarning.HighPowerHazardStyleSpecificWarningTextEarPairs;
            }

            var fittingLevelValue = instrumentSelectionEngine.GetFittingLevelValue(instrumentKey.InstrumentId, receiver);
            return fittingLevelValue >= (childSafetyApplicable ? ChildSafetyHighPowerLimit : AdultSafetyHighPowerLimit)
                ? HazardWarning.HighPowerHazard
                : HazardWarning.NotApplicable;
        }

        /// <summary>
        /// A platform and level pair missing from the table yields false converted to T. A listed
        /// pair yields its flag, and Single throws if that pair is listed more than once.
        /// </summary>
        private static T GetConstant<T>(string hardwarePlatform, string powerLevel)
        {
            if (!MpoWarningMapping.Value.Any(mapping => mapping.Item1 == hardwarePlatform && mapping.Item2 == powerLevel))
            {
                return (T)Convert.ChangeType(false, typeof(T));
            }

            return (T)Convert.ChangeType(MpoWarningMapping.Value.Single(m => m.Item1 == hardwarePlatform && m.Item2 == powerLevel).Item3, typeof(T));
        }

        private static bool ShouldDisplayWarning(CoreTypes.HipcConfiguration hipcConfiguration)
        {
            // The configuration's HardwarePlatform() and FittingLevel() form the lookup pair.
            return GetConstant<bool>(hipcConfiguration.HardwarePlatform(), hipcConfiguration.FittingLevel());
        }
    }
}
