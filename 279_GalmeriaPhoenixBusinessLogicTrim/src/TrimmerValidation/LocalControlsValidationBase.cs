/*
 * Shared logic for local-control validations that have a per-side enable register and a binaural
 * counterpart. When a trimmer change sets the value to "Enable" and the opposite side is fitted,
 * that value is copied to every binaural register and to the opposite side's local register. It
 * then returns the named binaural trimmer plus the helper's locators, without duplicates.
 * InvalidOperationException and NullReferenceException during that step are logged, and an empty
 * result is returned.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;

internal abstract class LocalControlsValidationBase : ITrimmersValidation, ILoggable
{
    private readonly string sideProdRegsName;
    private readonly string binauralProdRegsName;
    private readonly string binauralTrimmerName;
    private readonly BinauralValidationHelper binauralValidationHelper;

    public ILogging Logging { get; private set; }

    public string Name { get; }

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        var action = arguments.ChangeAction as TrimmerAction;
        if (action == null)
        {
            // Only trimmer changes are supported, and the check happens before any register is
            // touched.
            throw new ArgumentException("We should have a TrimmerAction as a ChangeAction.");
        }

        // Side.Value throws if the locator has no side; this occurs outside the try block, so that
        // exception reaches the caller.
        var binauralSide = action.Locator.Side.Value.Flip();
        if (action.Value.Equals("Enable") && arguments.InstrumentSelectionData.HasSide(binauralSide))
        {

            // Null is passed for the side here, while the local register below is looked up only
            // on the opposite side.
            foreach (var prodRegs in ProdRegsUtil.GetProdRegs<StringProdRegs>(arguments.AccessibleProdRegs, binauralProdRegsName, null))
            {
                prodRegs.Value = action.Value;
            }

            var sideProdReg = ProdRegsUtil.GetProdRegIfPossible<StringProdRegs>(arguments.AccessibleProdRegs, sideProdRegsName, null, binauralSide, default, true);
            if (sideProdReg != null)
            {
                sideProdReg.Value = action.Value;
            }
        }

        try
        {
            return GetTrimmersForValidation(arguments);
        }
        catch (Exception e) when (e is InvalidOperationException || e is NullReferenceException)
        {
            this.Log().Error(string.Format(CultureInfo.InvariantCulture, "Can't do {0} validation.", Name), e);
            return Array.Empty<TrimmerLocator>();
        }
    }

    protected LocalControlsValidationBase(string validationName, string sideProdRegsName, string binauralProdRegsName, string binauralTrimmerName)
    {
        Name = validationName;
        this.sideProdRegsName = sideProdRegsName;
        this.binauralProdRegsName = binauralProdRegsName;
        this.binauralTrimmerName = binauralTrimmerName;
        binauralValidationHelper = new BinauralValidationHelper(sideProdRegsName, binauralProdRegsName);
    }

    /// <summary>
    /// Overridable so subclasses can add locators; the binaural trimmer is always listed first and
    /// Distinct removes duplicates coming from the helper.
    /// </summary>
    protected virtual IEnumerable<TrimmerLocator> GetTrimmersForValidation(TrimmerValidateArguments arguments)
    {
        var result = new List<TrimmerLocator>
        {
            new TrimmerLocator(SystemPart.Binaural, default, default, "Binaural", binauralTrimmerName)
        };
        result.AddRange(binauralValidationHelper.ValidateTrimmers(arguments));
        return result.Distinct();
    }
}
