/*
 * Presents the binaural wind noise reduction trimmer for the current program. The trimmer path is
 * Global, ProgramSlot.Current, unit "NoiseReduction" and trimmer
 * "NewBinauralWindNoiseReductionControl". Its ids and string keys use "WindNoiseReduction" rather
 * than the trimmer name. Availability and enabled state come unchanged from the base class.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Automatics;

[Export(typeof(NewWindNoiseReduction), IsSingleton = false)]
public class NewWindNoiseReduction : TrimmerBasedHierarchicalUIData, IAutomaticsControl
{
    [ImportingFactory]
    public delegate NewWindNoiseReduction Factory();

    [ImportingConstructor]
    public NewWindNoiseReduction(ITrimmerBasedHierarchicalUIDataSupport trimmerBasedControlSupport)
        : base(trimmerBasedControlSupport)
    {
    }

    public override void Initialize()
    {
        base.Initialize();
        // The public Id and keys drop the trimmer's "NewBinaural" wording.
        Id = "Automatics.WindNoiseReduction";
        LabelKey = "String.Automatics.WindNoiseReduction.Label";
        DescriptionKey = "String.Automatics.WindNoiseReduction.Description";
    }

    public override string Path =>
        TrimmerPath.CreateBinaural(SystemPart.Global, ProgramSlot.Current, UnitName, TrimmerName);

    protected override string SortingContext => "Automatics.WindNoiseReduction";
    protected override string CollectionGraphicKey => "Automatics.WindNoiseReduction";
    protected override string UnitName => "NoiseReduction";
    protected override string TrimmerName => "NewBinauralWindNoiseReductionControl";
    protected override string UndoRedoFormatKey => "String.UndoRedo.Automatics.WindNoiseReduction.Format(Value)";

    protected override string GetValueLabelKey(string value)
    {
        return "String.Automatics.WindNoiseReduction." + value;
    }

    protected override string GetId(string value)
    {
        // For the value "On" this gives "Automatics.WindNoiseReduction.On".
        return "Automatics.WindNoiseReduction." + value;
    }
}
