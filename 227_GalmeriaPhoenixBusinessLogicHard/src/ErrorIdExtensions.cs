/*
 * Converts a hardware error id to the business-logic error id by its integer value, not by name.
 */
using Syrora.MpHal.ChipService;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class ErrorIdExtensions
    {
        private const int HighestKnownErrorId = 18;

        internal static global::Galmeria.Phoenix.BusinessLogic.ChipService.ErrorId? ToPhoenixType(
            this ErrorId errorId)
        {
            var value = (int)errorId;

            // For example, 18 passes and is cast, while 19 or -1 returns null; the cast assumes
            // both enums give the same numbers to 0 through 18.
            if (value < 0 || value > HighestKnownErrorId)
            {
                return null;
            }

            return (global::Galmeria.Phoenix.BusinessLogic.ChipService.ErrorId)value;
        }
    }
}
