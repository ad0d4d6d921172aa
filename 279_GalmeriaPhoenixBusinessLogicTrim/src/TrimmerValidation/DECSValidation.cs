using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// When decs is enabled, voice priotization can't be used.
    /// So when programs are swaped from decs to primary or secondary, we have to validate that the prod regs are changed.
    /// </summary>
    [Export("DECSValidation", typeof(ITrimmersValidation), IsSingleton = true)]
    class DECSValidation : ITrimmersValidation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public DECSValidation([Instance(IsOptional = true)] ILogging<DECSValidation> logging = null) => Logging = logging;

        public string Name => nameof(DECSValidation);

        /// <summary>
        /// Method will list all locators on the programslot
        /// </summary>
        /// <param name="arguments">Arguments from sideeffect engine</param>
        /// <returns>List of locators to send to trimmere engine</returns>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // Only trimmer changes that target a program slot are handled.
            if (arguments.ChangeAction is not TrimmerAction action)
            {
                return [];
            }

            if (!action.Locator.ProgramSlot.HasValue)
            {
                return [];
            }

            // Keeps only the DECS CompressionRelax and GainRelax locators in the same program slot
            // as the change; everything else to validate is dropped.
            return arguments.TrimmersToValidate.Where(locator => locator.ProgramSlot is { } slot && slot == action.Locator.ProgramSlot.Value && ((locator.Unit == "DECS" && locator.Name == "CompressionRelax") || (locator.Unit == "DECS" && locator.Name == "GainRelax")));
        }
    }
}
