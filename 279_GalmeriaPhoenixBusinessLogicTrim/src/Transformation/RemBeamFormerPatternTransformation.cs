/*
 * Adapts the beam-former pattern transformation to remote use. For both reading and writing it
 * keeps only string registers on the sides that apply, and hands a narrowed copy of the arguments
 * to the injected beam-former transformation.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

[Export(typeof(ITrimmerTransformation), IsSingleton = true)]
internal class RemBeamFormerPatternTransformation : ITrimmerTransformation
{
    /// <summary>
    /// Injected by name; this class does no register work of its own.
    /// </summary>
    private readonly ITrimmerTransformation beamFormerPatternTransformation;

    [ImportingConstructor]
    public RemBeamFormerPatternTransformation([Instance("BeamFormerPatternTransformation")] ITrimmerTransformation beamFormerPatternTransformation)
    {
        this.beamFormerPatternTransformation = beamFormerPatternTransformation;
    }

    public string Name
    {
        get { return "RemBeamFormerPatternTransformation"; }
    }

    public TrimmerTransformationType TransformationType
    {
        get { return TrimmerTransformationType.ProdRegsBased; }
    }

    public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
    {
        // Narrowing to applicable-side string registers keeps the delegate from seeing other
        // register types.
        var pRList = arguments.GetProdRegsForApplicableSides<StringProdRegs>().Cast<ProdRegsValue>().ToList();
        var arg = new TrimmerGetArguments(arguments, pRList);
        var result = this.beamFormerPatternTransformation.GetTrimmer(arg);
        // Overrides whatever list the delegate produced with the possible values configured on
        // this trimmer's definition.
        result.TrimmerValue.PossibleValues = arguments.TrimmerDefinition.StringConfig.PossibleValues;
        return result;
    }

    public bool Execute(TrimmerChangeArguments arguments)
    {
        // The same narrowing as in GetTrimmer keeps reads and writes on one register set.
        var pRList = arguments.GetProdRegsForApplicableSides<StringProdRegs>().Cast<ProdRegsValue>().ToList();
        var arg = new TrimmerChangeArguments(arguments, pRList);
        return beamFormerPatternTransformation.Execute(arg);
    }
}
