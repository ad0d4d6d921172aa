/*
 * Declares configuration lookups keyed by a HipcConfiguration: an array of templates, arrays of
 * rationales and of possible slots for each template, a slot count, a gain string for each
 * template, and one flag that takes no key.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal interface IConfigurationAccessor
    {
        string[] GetUserProgramTemplates(HipcConfiguration instrumentKey);

        string[] GetRationales(HipcConfiguration instrumentKey, string programTemplate);

        string[] GetPossibleSlots(HipcConfiguration instrumentKey, string programTemplate);

        int GetSlotCount(HipcConfiguration instrumentKey);

        string GetGainExperience(HipcConfiguration instrumentKey, string programTemplate);

        bool HasRationalePerProgram();
    }
}
