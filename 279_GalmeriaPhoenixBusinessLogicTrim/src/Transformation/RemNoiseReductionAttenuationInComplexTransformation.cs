using System.Diagnostics.CodeAnalysis;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

/// <summary>
/// Noise reduction attenuation in complex trimmer transformation.
/// </summary>
[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
[SuppressMessage("Critical Code Smell", "S4136:Method overloads should be grouped together", Justification = "Can't reposition constructor")]
internal class RemNoiseReductionAttenuationInComplexTransformation : ITrimmerTransformation, ILoggable
{
  private readonly ITrimmerTransformation noiseSuppressionTransformation;

  private readonly ITrimmerTransformation binauralMonauralStringProdRegsTransformation;

  /// <summary>
  /// Gets the name of the transformation.
  /// </summary>
  public string Name
  {
    get { return "RemNoiseReductionAttenuationInComplexTransformation"; }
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
  /// Initializes a new instance of the <see cref="RemNoiseReductionAttenuationInComplexTransformation" /> class.
  /// </summary>
  /// <param name="noiseSuppressionTransformation">The NoiseSuppressionTransformation transformation.</param>
  /// <param name="binauralMonauralStringProdRegsTransformation">The BinauralMonauralStringProdRegsTransformation transformation.</param>
  /// <param name="logging">The logging service to use.</param>
  [ImportingConstructor]
#pragma warning disable SA1611 // Element parameters should be documented
  public RemNoiseReductionAttenuationInComplexTransformation([Instance("NoiseSuppressionTransformation")] ITrimmerTransformation noiseSuppressionTransformation, [Instance("BinauralMonauralStringProdRegsTransformation")] ITrimmerTransformation binauralMonauralStringProdRegsTransformation, [Instance(IsOptional = true)] ILogging<RemNoiseReductionAttenuationInComplexTransformation> logging = null)
  {
    this.noiseSuppressionTransformation = noiseSuppressionTransformation;
    this.binauralMonauralStringProdRegsTransformation = binauralMonauralStringProdRegsTransformation;
    this.Logging = logging;
  }
#pragma warning restore SA1611 // Element parameters should be documented

  /// <summary>
  /// Gets the trimmer.
  /// </summary>
  /// <param name="arguments">The trimmer transformation arguments.</param>
  /// <returns>Trimmer state.</returns>
  public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
  {
    List<ProdRegsValue> requiredProdRegs = NoiseSuppressionTransformationHelper.GetValidAccessibleProdRegs<ProdRegsValue>(arguments);
    // When control is "Off" the trimmer shows the control prodreg instead of the attenuation
    // level; indexing [0] throws if no control prodreg is present.
    if (GetValidNoiseReductionControlProdRegs(requiredProdRegs)[0].Value.Equals("Off"))
    {
      var nrc = requiredProdRegs.Where(item => item.Name.Equals("NoiseReductionControl")).ToList();
      var arg = new TrimmerGetArguments(arguments, nrc);
      return binauralMonauralStringProdRegsTransformation.GetTrimmer(arg);
    }

    // Otherwise only the attenuation prodregs are passed on, so the noise-suppression
    // transformation sees no string control values.
    requiredProdRegs = requiredProdRegs.Where(item => item.Name.Equals("NoiseReductionAttenuationInComplex")).ToList();
    var int32Args = new TrimmerGetArguments(arguments, requiredProdRegs);
    return noiseSuppressionTransformation.GetTrimmer(int32Args);
  }

  /// <summary>
  /// Executes the trimmer transformation.
  /// </summary>
  /// <param name="arguments">The trimmer modify arguments.</param>
  /// <returns>Flag indicating whether the underlying prodregs have changed.</returns>
  public bool Execute(TrimmerChangeArguments arguments)
  {
    // No valid prodregs means nothing can change.
    List<ProdRegsValue> accessibleProdRegs = NoiseSuppressionTransformationHelper.GetValidAccessibleProdRegs<ProdRegsValue>(arguments);
    if (accessibleProdRegs.IsNullOrEmpty())
    {
      return false;
    }

    var ncgProdRegs = ProdRegsUtil.GetProdRegsByName(accessibleProdRegs, "NoiseReductionControl").ToList();

    // Choosing "Off" only switches the control prodregs off and leaves the attenuation level as it
    // was, so it returns when control is turned back on.
    if (arguments.TrimmerChangeAction.Value.Equals("Off"))
    {
      var args = new TrimmerChangeArguments(arguments, ncgProdRegs);
      return binauralMonauralStringProdRegsTransformation.Execute(args);
    }

    bool noiseReductionControlChanged = false;

    // Any other choice forces control "On" first, counting that as a change even if the
    // attenuation stays the same.
    ncgProdRegs.Cast<StringProdRegs>().ForEach(item =>
    {
      noiseReductionControlChanged |= (item.Value != "On");
      item.Value = "On";
    });
    // Attenuation prodregs are taken from all accessible prodregs, not from the validated list
    // used for the control.
    var nraicProdRegs = ProdRegsUtil.GetProdRegsByName(arguments.AccessibleProdRegs, "NoiseReductionAttenuationInComplex").ToList();
    var toArgs = new TrimmerChangeArguments(arguments, nraicProdRegs);
    var otherChanged = noiseSuppressionTransformation.Execute(toArgs);

    // Both flags are evaluated before combining, so the attenuation is always written even when
    // the control already changed.
    return noiseReductionControlChanged || otherChanged;
  }

  /// <summary>
  /// Gets valid NoiseReductionControl prodregs.
  /// </summary>
  /// <param name="accessibleProdRegs">The accessible prodregs.</param>
  /// <returns>
  /// The valid NoiseReductionControl prodregs values.
  /// </returns>
  private static StringProdRegs[] GetValidNoiseReductionControlProdRegs(List<ProdRegsValue> accessibleProdRegs)
  {
    var prodRegs = accessibleProdRegs
        .Where(item => item.Name.Equals("NoiseReductionControl"))
        .Cast<StringProdRegs>()
        .ToArray();
    // With two sides, differing control values are rejected; one or three prodregs are not
    // checked.
    if (prodRegs.Length == 2 && prodRegs[0].Value != prodRegs[1].Value)
    {
      throw new ArgumentException("NoiseReductionControl is not synchronized.");
    }

    return prodRegs;
  }
}
