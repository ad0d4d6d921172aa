/*
 * Runs the info-mic-path validation only for its register updates. Its returned locators are
 * discarded, and the incoming trimmer list is passed through unchanged.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
internal class PhoneProgramAttenuationValidation : ITrimmersValidation
{
    private readonly ITrimmersValidation infoMicPathValidation;

    [ImportingConstructor]
    public PhoneProgramAttenuationValidation([Instance("InfoMicPathValidation")] ITrimmersValidation infoMicPathValidation)
    {
        this.infoMicPathValidation = infoMicPathValidation;
    }

    public string Name => "PhoneProgramAttenuationValidation";

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // The result is ignored, so even when this returns nothing the trimmers to validate are
        // still returned.
        infoMicPathValidation.ValidateTrimmers(arguments);
        return arguments.TrimmersToValidate;
    }
}
