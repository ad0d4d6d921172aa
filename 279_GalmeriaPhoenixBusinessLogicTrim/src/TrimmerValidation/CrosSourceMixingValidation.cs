/*
 * Validator that acts only when the change is a TrimmerAction; for any other change it returns no
 * trimmers. For a TrimmerAction it first runs the validator injected under the
 * "InfoMicPathValidation" instance name with the same arguments, then returns
 * arguments.TrimmersToValidate.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    ///     Validator that will ensure that changing mix related setting does not change for the
    ///     Phoenix UX.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    class CrosSourceMixingValidation : ITrimmersValidation, ILoggable
    {

        readonly ITrimmersValidation infoMicPathValidation;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public CrosSourceMixingValidation([Instance("InfoMicPathValidation")] ITrimmersValidation infoMicPathValidation, [Instance(IsOptional = true)] ILogging<CrosSourceMixingValidation> logging = null)
        {
            this.infoMicPathValidation = infoMicPathValidation;
            Logging = logging;
        }

        public string Name => nameof(CrosSourceMixingValidation);

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            if (arguments.ChangeAction is not TrimmerAction)
            {
                return [];
            }
            this.infoMicPathValidation.ValidateTrimmers(arguments);
            return arguments.TrimmersToValidate;
        }
    }
}
