using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
internal class PowerBassTransformation : ITrimmerTransformation, ILoggable
{
    [ImportingConstructor]
    public PowerBassTransformation([Instance(IsOptional = true)] ILogging<PowerBassTransformation> logging = null)
    {
        Logging = logging;
    }

    public string Name
    {
        get { return "PowerBassTransformation"; }
    }

    public TrimmerTransformationType TransformationType
    {
        get { return TrimmerTransformationType.ProdRegsBased; }
    }

    /// <summary>
    /// Reads the prodreg named as the trimmer, else the single string prodreg it is given (the
    /// bass boost strength every power bass trimmer writes). With no matching string prodreg the
    /// trimmer is shown empty rather than failing.
    /// </summary>
    public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
    {
        if (arguments.TryGetProdReg(out StringProdRegs prodReg) || arguments.TryGetProdReg(out prodReg, null))
        {
            return arguments.CreateDefaultStringTrimmer(prodReg.Value);
        }
        return arguments.CreateEmptyTrimmer();
    }

    public bool Execute(TrimmerChangeArguments arguments)
    {
        // An empty prodreg list is logged as an error and reported as no change.
        if (!arguments.AccessibleProdRegs.Any())
        {
            this.Log().Error("No Power Bass prodregs found");
            return false;
        }

        string newValue = arguments.TrimmerChangeAction.Value;
        bool changed = false;
        // Every prodreg gets the new value so the sides stay equal; the result is true if any one
        // of them differed.
        foreach (var prodreg in arguments.GetProdRegs<StringProdRegs>())
        {
            changed |= !newValue.Equals(prodreg.Value);
            prodreg.Value = newValue;
        }

        return changed;
    }

    /// <summary>
    /// Gets or sets the Phoenix logging service to use.
    /// </summary>
    public ILogging Logging { get; private set; }
}
