/*
 * Decides whether a hearing-instrument configuration uses the custom style category by comparing
 * its style category text with a fixed value.
 */
using System;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.AudioCalcContracts;
using Syrora.AudiologyService.RestoreSettingsService;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    [Export(typeof(ICustomStyleSelectionEngine), IsSingleton = true)]
    public class CustomStyleSelectionEngine : ICustomStyleSelectionEngine
    {
        [ImportingConstructor]
        public CustomStyleSelectionEngine()
        {

        }

        public bool IsCustomStyle(HipcConfiguration hipcConfiguration)
        {
            // The static string.Equals uses an ordinal, case-insensitive comparison, so a
            // different letter case still matches, while a null category gives false.
            bool isCustom = string.Equals("HIPC.StyleCategory.Custom", hipcConfiguration.StyleCategory(), StringComparison.OrdinalIgnoreCase);
            return isCustom;
        }
    }
}
