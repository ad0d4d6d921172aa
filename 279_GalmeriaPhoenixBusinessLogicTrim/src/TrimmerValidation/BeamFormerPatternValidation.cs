/*
 * Responds to a beam former pattern change only by recalculating InfoBooster values. It passes the
 * trimmers to validate through unchanged.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.Gains;
using Galmeria.Phoenix.Composition;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BeamFormerPatternValidation : ITrimmersValidation, ILoggable
    {
        /// <summary>
        /// Injected calculator that does all of this validation's work.
        /// </summary>
        private readonly InfoBoosterCalculator infoBoosterCalculator;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public BeamFormerPatternValidation(InfoBoosterCalculator infoBoosterCalculator, [Instance(IsOptional = true)] ILogging<BeamFormerPatternValidation> logging = null)
        {
            Logging = logging;
            this.infoBoosterCalculator = infoBoosterCalculator;
        }

        public string Name => nameof(BeamFormerPatternValidation);

        /// <summary>
        /// Just calculates new Infobooster values based on new beam former pattern. 
        /// </summary>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // Recalculates from all accessible settings and the instrument selection, whatever
            // value the trimmer changed to.
            this.infoBoosterCalculator.Calculate(arguments.AccessibleProdRegs, arguments.InstrumentSelectionData);

            // The validation never adds or removes trimmers.
            return arguments.TrimmersToValidate;
        }
    }
}
