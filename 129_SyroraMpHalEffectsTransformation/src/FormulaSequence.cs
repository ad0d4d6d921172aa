namespace Syrora.MpHal.EffectsTransformationEngine;

/// <summary>
/// Representation of a formula sequence
/// </summary>
internal class FormulaSequence
{
    public FormulaSequence()
    {
        // Starts empty so a sequence with no formulas can still be iterated.
        this.Formulas = [];
    }

    /// <summary>
    /// Gets or sets the formulas.
    /// </summary>
    public List<EffectFormula> Formulas { get; set; }

    /// <summary>
    /// Gets or sets the output.
    /// </summary>
    public ParameterSpecification Output { get; set; } = null!;
}
