/*
 * Adapts InfoBoosterCalculator to the trimmer-validation interface. It recomputes the InfoBooster
 * registers in place, then returns the incoming trimmer list unchanged.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System.Collections.Generic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
[Export(typeof(InfoBoosterValidation), IsSingleton = true)]
internal class InfoBoosterValidation : ITrimmersValidation
{
    private readonly InfoBoosterCalculator infoBoosterCalculator;

    [ImportingConstructor]
    public InfoBoosterValidation(InfoBoosterCalculator infoBoosterCalculator)
    {
        this.infoBoosterCalculator = infoBoosterCalculator;
    }

    public string Name => "InfoBoosterValidation";

    /// <summary>
    /// Calculate runs eagerly before the return, so the registers are already updated when the
    /// caller receives the locators.
    /// </summary>
    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        infoBoosterCalculator.Calculate(arguments.AccessibleProdRegs, arguments.InstrumentSelectionData);
        return arguments.TrimmersToValidate;
    }
}
