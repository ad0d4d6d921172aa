/*
 * Limits revalidation after a program-specific trimmer change to the phone MT-balance trimmer.
 * That trimmer must be in the "AuxDetection" unit, and the locators from the injected DECS
 * validation are appended after it.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
internal class MTBalanceValidation : ITrimmersValidation, ILoggable
{
    private readonly ITrimmersValidation DECSValidation;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public MTBalanceValidation([Instance("DECSValidation")] ITrimmersValidation decsValidation, [Instance(IsOptional = true)] ILogging<MTBalanceValidation> logging = null)
    {
        Logging = logging;
        this.DECSValidation = decsValidation;
    }

    public string Name => "MTBalanceValidation";

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // Changes other than trimmer actions, and trimmer actions without a program slot, need no
        // revalidation.
        if (!(arguments.ChangeAction is TrimmerAction trimmerAction))
        {
            return Array.Empty<TrimmerLocator>();
        }

        if (!trimmerAction.Locator.ProgramSlot.HasValue)
        {
            return Array.Empty<TrimmerLocator>();
        }

        // DECSValidation runs now, as the Concat argument, while the Where filter runs only when
        // the result is enumerated.
        return arguments.TrimmersToValidate.Where(locator => locator.Name.Equals("AutoPhoneMTBalance") && locator.Unit.Equals("AuxDetection"))
                        .Concat(DECSValidation.ValidateTrimmers(arguments));
    }
}
