/*
 * Exposes a program label stored in a single string production register as a read-only-aware
 * trimmer. Reading reports that label as both the value and the only possible value. Writing
 * replaces the label and reports whether it differed.
 */
using System.Diagnostics.CodeAnalysis;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
[SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1027:Use tabs correctly", Justification = "Reviewed.")]
class ProgramLabelTransformation : ITrimmerTransformation
{
    /// <summary>
    /// Gets the transformation name.
    /// </summary>
    public string Name
    {
        get { return "ProgramLabelTransformation"; }
    }

    /// <summary>
    /// gets transformation type
    /// </summary>
    public TrimmerTransformationType TransformationType
    {
        get
        {
            return TrimmerTransformationType.ProdRegsBased;
        }
    }

    /// <summary>
    /// Sets the specified program label in the parent prod reg.
    /// </summary>
    /// <param name="arguments">The trimmer change arguments.</param>
    public bool Execute(TrimmerChangeArguments arguments)
    {
        // Single throws unless exactly one accessible register is passed, and the cast throws if
        // it is not a string register.
        var prodRegValue = (StringProdRegs)arguments.AccessibleProdRegs.Single();
        // A null stored label never counts as equal, so writing over it always reports a change,
        // even when the new value is also null.
        if (prodRegValue.Value != null && prodRegValue.Value.Equals(arguments.TrimmerChangeAction.Value))
        {
            return false;
        }
        // Ordinal-equal labels return early without writing.
        prodRegValue.Value = arguments.TrimmerChangeAction.Value;
        return true;
    }

    public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
    {
        var prodRegValue = (StringProdRegs)arguments.AccessibleProdRegs.Single();
        // The only possible value is the current label and nothing is disabled. The editable state
        // comes from the trimmer definition, not from the register.
        return new TrimmerState
        {
            TrimmerValue = new Trimmer
            {
                Value = prodRegValue.Value,
                IsReadOnly = arguments.TrimmerDefinition.Trimmer.IsReadOnly,
                DisabledValues = System.Array.Empty<string>(),
                PossibleValues = [prodRegValue.Value],
                Locator = arguments.TrimmerLocator,
            }
        };
    }
}
