using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
  [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
  internal class RemNoiseReductionAttenuationInSimpleTransformation : ITrimmerTransformation, ILoggable
  {
    private readonly ITrimmerTransformation noiseSuppressionTransformation;

    /// <summary>
    /// Gets the name of the transformation.
    /// </summary>
    public string Name
    {
        get { return "RemNoiseReductionAttenuationInSimpleTransformation"; }
    }

    /// <summary>
    /// Gets TransformationType for this transformation.
    /// </summary>
    public TrimmerTransformationType TransformationType
    {
        get { return TrimmerTransformationType.ProdRegsBased; }
    }

    /// <summary>
    /// Gets or sets the Phoenix logging service to use.
    /// </summary>
    public ILogging Logging { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="RemNoiseReductionAttenuationInSimpleTransformation"/> class.
    /// </summary>
    /// <param name="noiseSuppressionTransformation">The NoiseSuppressionTransformation transformation.</param>
    /// <param name="logging">The logging service to use.</param>
    [ImportingConstructor]
    public RemNoiseReductionAttenuationInSimpleTransformation(
        [Instance("NoiseSuppressionTransformation")] ITrimmerTransformation noiseSuppressionTransformation,
        [Instance(IsOptional = true)] ILogging<RemNoiseReductionAttenuationInSimpleTransformation> logging = null)
    {
        this.Logging = logging;
        this.noiseSuppressionTransformation = noiseSuppressionTransformation;
    }

    /// <summary>
    /// Gets the trimmer.
    /// </summary>
    /// <param name="arguments">The trimmer transformation arguments.</param>
    /// <returns>Trimmer state.</returns>
    public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
    {
      // Only the attenuation prodregs are handed on; the control prodreg is read separately from
      // the read-only set.
      var int32Prodreg = this.FilterProdRegs("NoiseReductionAttenuationInSimple", arguments.AccessibleProdRegs);
      var int32Args = new TrimmerGetArguments(arguments, int32Prodreg);
      var result = this.noiseSuppressionTransformation.GetTrimmer(int32Args);
      // When control is "Off" the level stays visible but cannot be edited; a missing control
      // prodreg gives null and leaves it editable.
      if (GetProdRegValue("NoiseReductionControl", arguments.ReadOnlyProdRegs) == "Off")
      {
        result.TrimmerValue.IsReadOnly = true;
      }

      return result;
    }

    /// <summary>
    /// Executes the trimmer transformation.
    /// </summary>
    /// <param name="arguments">The trimmer modify arguments.</param>
    /// <returns>Flag indicating whether the underlying prodregs have changed.</returns>
    public bool Execute(TrimmerChangeArguments arguments)
    {
      // Writes only the attenuation level; unlike the complex variant, this never switches control
      // on.
      var int32Prodreg = this.FilterProdRegs("NoiseReductionAttenuationInSimple", arguments.AccessibleProdRegs);
      var int32Args = new TrimmerChangeArguments(arguments, int32Prodreg);
      return this.noiseSuppressionTransformation.Execute(int32Args);
    }

    private string GetProdRegValue(string prodRegsName, IEnumerable<ProdRegsValue> prodRegs)
    {
        var value = prodRegs.Where(a => a.Name.Equals(prodRegsName)).FirstOrDefault() as StringProdRegs;
        return value?.Value;
    }
    private List<ProdRegsValue> FilterProdRegs(string prodRegName, IEnumerable<ProdRegsValue> prodRegs) => prodRegs.Where(p => p.Name.Equals(prodRegName)).ToList();
    }
}
