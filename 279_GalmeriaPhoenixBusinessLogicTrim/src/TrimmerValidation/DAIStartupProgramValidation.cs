using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// This class changes prod regs that processed by private DAI side startup programs.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    class DAIStartupProgramValidation : ITrimmersValidation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public DAIStartupProgramValidation([Instance(IsOptional = true)] ILogging<DAIStartupProgramValidation> logging = null) => Logging = logging;

        public string Name => nameof(DAIStartupProgramValidation);

        /// <summary>
        /// Method list all changes that will be need depending  on state of each side of  hearing intrument.
        /// </summary>
        /// <param name="arguments">arguments from trimmer validation</param>
        /// <returns>List of trimmer locators to validate</returns>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // Each side that has a setting to legalize is checked once; entries without a side are
            // ignored.
            var sides = arguments.ProdRegsToLegalize
                .Where(item => item.Side.HasValue)
                .Select(item => item.Side.Value)
                .Distinct()
                .ToArray();

            // When nothing was switched off, the empty result tells the caller there is nothing to
            // revalidate.
            var programStateChanged = ValidateDaiProgramChangeValues(arguments, sides);
            if (!programStateChanged)
            {
                return [];
            }

            return arguments.TrimmersToValidate;
        }

        /// <summary>
        /// For each side, takes the first setting to legalize on that side and turns "Enable" into
        /// "Disable". Any other value is left as it is. Returns true if at least one side changed.
        /// </summary>
        private static bool ValidateDaiProgramChangeValues(TrimmerValidateArguments arguments, Galmeria.Phoenix.StrictSide[] sides)
        {
            bool changed = false;

            foreach (var side in sides)
            {
                var programStates = arguments.ProdRegsToLegalize.Where(item => item.Side.HasValue && item.Side.Value.Equals(side));
                var dayProGramStateProdRegsLocator = programStates.First();

                // The as cast gives null if the located setting is not a string setting, and then
                // the next dereference throws.
                var dayProGramStateProdRegs = ProdRegsUtil.Find(arguments.ProdRegs, dayProGramStateProdRegsLocator) as StringProdRegs;

                // Actively prohibit automatic program changes on first hearing aid start up after pairing.
                // Make it disabled if it is enabled.
                if (dayProGramStateProdRegs.Value == "Enable")
                {
                    dayProGramStateProdRegs.Value = "Disable";
                    changed = true;
                }
            }

            return changed;
        }
    }
}
