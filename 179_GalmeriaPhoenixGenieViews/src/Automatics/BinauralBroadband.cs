/*
 * Presents the binaural broadband on/off trimmer as an automatics control, and only when program
 * slot P1 is active. The trimmer path is built from the Global system part, unit "Binaural" and
 * trimmer "BinauralBroadbandOnOff". Availability and enabled state both combine the base check
 * with a lookup of the session's active program. The value label and id strings are built by
 * appending the trimmer value to fixed prefixes.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Automatics;

[Export(typeof(BinauralBroadband), IsSingleton = false)]
public class BinauralBroadband : TrimmerBasedHierarchicalUIData, IAutomaticsControl
{
    [ImportingFactory]
    public delegate BinauralBroadband Factory();

    [ImportingConstructor]
    public BinauralBroadband(ITrimmerBasedHierarchicalUIDataSupport trimmerBasedControlSupport)
        : base(trimmerBasedControlSupport)
    {
    }

    /// <summary>
    /// The Id and keys are assigned after base.Initialize, so these values override anything the
    /// base sets for them.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        Id = "Automatics.BinauralBroadband";
        LabelKey = "String.Automatics.BinauralBroadband.Label";
        DescriptionKey = "String.Automatics.BinauralBroadband.Description";
    }

    /// <summary>
    /// Unlike the sibling controls, this path passes no program slot, so it does not point at
    /// ProgramSlot.Current.
    /// </summary>
    public override string Path => TrimmerPath.CreateBinaural(SystemPart.Global, UnitName, TrimmerName);
    /// <summary>
    /// The &amp;&amp; means a false result from the base stays false, and with any slot other than
    /// P1 the trimmer is reported unavailable.
    /// </summary>
    protected override bool IsTrimmerAvailable(Trimmer trimmer)
    {
        return base.IsTrimmerAvailable(trimmer) && IsP1Selected();
    }

    protected override bool IsTrimmerEnabled(Trimmer trimmer)
    {
        return base.IsTrimmerEnabled(trimmer) && IsP1Selected();
    }

    /// <summary>
    /// This requires FittingSupport.Value to implement IProvideFittingSession, because the cast is
    /// not checked. The active program is read again on every call.
    /// </summary>
    private bool IsP1Selected()
    {
        var sessionId = ((IProvideFittingSession)FittingSupport.Value).SessionId;
        var slot = ProgramManager.Value.GetActiveProgram(sessionId);
        return slot == ProgramSlot.P1;
    }

    protected override string SortingContext => "Automatics.BinauralBroadband";
    protected override string CollectionGraphicKey => "Automatics.BinauralBroadband";
    protected override string UnitName => "Binaural";
    protected override string TrimmerName => "BinauralBroadbandOnOff";
    protected override string UndoRedoFormatKey => "String.UndoRedo.Automatics.BinauralBroadband.Format(Value)";
    protected override string GetValueLabelKey(string value)
    {
        // For the value "On" this gives "String.Automatics.BinauralBroadband.On".
        return "String.Automatics.BinauralBroadband." + value;
    }

    protected override string GetId(string value)
    {
        return "Automatics.BinauralBroadband." + value;
    }
}
