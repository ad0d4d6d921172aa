/*
 * Turns off SensorFusedAudiologyControl in the SensorFusedAudiology unit for the program of the
 * changed trimmer. It is exported under its own type rather than as ITrimmersValidation, and
 * callers pass a shouldUpdateDelegate that ProdRegsUtil.UpdateProdRegsValues receives with the
 * arguments.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    [Export(typeof(DisableSensorFusedAudiologyValidation), IsSingleton = true)]
    class DisableSensorFusedAudiologyValidation : ILoggable
    {
        public ILogging Logging { get; }

        [ImportingConstructor]
        public DisableSensorFusedAudiologyValidation([Instance(IsOptional = true)] ILogging<DisableSensorFusedAudiologyValidation> logging = null)
        {
            Logging = logging;
        }

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments, Func<TrimmerValidateArguments, bool> shouldUpdateDelegate)
        {
            // The change must be a TrimmerAction; the direct cast throws InvalidCastException
            // otherwise.
            var action = (TrimmerAction)arguments.ChangeAction;
            // Without a program slot nothing is updated, but TrimmersToValidate is still returned.
            if (action.Locator.ProgramSlot.HasValue)
            {
                var programId = action.Locator.ProgramSlot.Value.ToProgramId();
                ProdRegsUtil.UpdateProdRegsValues<string>(arguments, shouldUpdateDelegate, "SensorFusedAudiology", "SensorFusedAudiologyControl", programId, "Off", Logging);
            }

            return arguments.TrimmersToValidate;
        }
    }
}
